namespace DeviceHighDriverLib.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "14.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool ShowTaskSetupGuideMessage {
            get {
                return ((bool)(this["ShowTaskSetupGuideMessage"]));
            }
            set {
                this["ShowTaskSetupGuideMessage"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool NotShowMethodicNotFullFilled {
            get {
                return ((bool)(this["NotShowMethodicNotFullFilled"]));
            }
            set {
                this["NotShowMethodicNotFullFilled"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string LastDeviceTaskEmail {
            get {
                return ((string)(this["LastDeviceTaskEmail"]));
            }
            set {
                this["LastDeviceTaskEmail"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string LastDeviceTaskArchivePassword {
            get {
                return ((string)(this["LastDeviceTaskArchivePassword"]));
            }
            set {
                this["LastDeviceTaskArchivePassword"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool PositionsReport_ShowBiomaterials {
            get {
                return ((bool)(this["PositionsReport_ShowBiomaterials"]));
            }
            set {
                this["PositionsReport_ShowBiomaterials"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool PositionsReport_ShowColors {
            get {
                return ((bool)(this["PositionsReport_ShowColors"]));
            }
            set {
                this["PositionsReport_ShowColors"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool PositionsReport_ShowMethodicCodes {
            get {
                return ((bool)(this["PositionsReport_ShowMethodicCodes"]));
            }
            set {
                this["PositionsReport_ShowMethodicCodes"] = value;
            }
        }
    }
}
