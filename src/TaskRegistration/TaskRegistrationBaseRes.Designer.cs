namespace DeviceHighDriverLib.TaskRegistration {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и т.д.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class TaskRegistrationBaseRes {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal TaskRegistrationBaseRes() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("DeviceHighDriverLib.TaskRegistration.TaskRegistrationBaseRes", typeof(TaskRegistrationBaseRes).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Перезаписывает свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурса со строгой типизацией.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string AllowedBiomaterial {
            get {
                return ResourceManager.GetString("AllowedBiomaterial", resourceCulture);
            }
        }
        
        internal static string CalculationCannotBeDoneErrorMessage {
            get {
                return ResourceManager.GetString("CalculationCannotBeDoneErrorMessage", resourceCulture);
            }
        }
        
        internal static string CanNotClearPositionsWithAuthorizedResultsWarning {
            get {
                return ResourceManager.GetString("CanNotClearPositionsWithAuthorizedResultsWarning", resourceCulture);
            }
        }
        
        internal static string CanNotDeleteSamplesReason {
            get {
                return ResourceManager.GetString("CanNotDeleteSamplesReason", resourceCulture);
            }
        }
        
        internal static string CannotPlaceReagentsMessage {
            get {
                return ResourceManager.GetString("CannotPlaceReagentsMessage", resourceCulture);
            }
        }
        
        internal static string CannotPlaceSampleMessage {
            get {
                return ResourceManager.GetString("CannotPlaceSampleMessage", resourceCulture);
            }
        }
        
        internal static string ConfirmChangeCompatibilityGroupMessage {
            get {
                return ResourceManager.GetString("ConfirmChangeCompatibilityGroupMessage", resourceCulture);
            }
        }
        
        internal static string ConfirmChangeDeviceUnitMessage {
            get {
                return ResourceManager.GetString("ConfirmChangeDeviceUnitMessage", resourceCulture);
            }
        }
        
        internal static string ConfirmDeleteSampleMessage {
            get {
                return ResourceManager.GetString("ConfirmDeleteSampleMessage", resourceCulture);
            }
        }
        
        internal static string ControlReagentsWord {
            get {
                return ResourceManager.GetString("ControlReagentsWord", resourceCulture);
            }
        }
        
        internal static string DeviceTaskSuccessfullySaved {
            get {
                return ResourceManager.GetString("DeviceTaskSuccessfullySaved", resourceCulture);
            }
        }
        
        internal static string EditCommentsText {
            get {
                return ResourceManager.GetString("EditCommentsText", resourceCulture);
            }
        }
        
        internal static string EditingDeviceTaskText {
            get {
                return ResourceManager.GetString("EditingDeviceTaskText", resourceCulture);
            }
        }
        
        internal static string ErrorWithBiomaterial {
            get {
                return ResourceManager.GetString("ErrorWithBiomaterial", resourceCulture);
            }
        }
        
        internal static string NewDeviceTaskText {
            get {
                return ResourceManager.GetString("NewDeviceTaskText", resourceCulture);
            }
        }
        
        internal static string NoOneSelectedPositionMessage {
            get {
                return ResourceManager.GetString("NoOneSelectedPositionMessage", resourceCulture);
            }
        }
        
        internal static string NoResultsAfterRecalculateMessage {
            get {
                return ResourceManager.GetString("NoResultsAfterRecalculateMessage", resourceCulture);
            }
        }
        
        internal static string NotEnoughSelectedPositionsMessage {
            get {
                return ResourceManager.GetString("NotEnoughSelectedPositionsMessage", resourceCulture);
            }
        }
        
        internal static string NotHaveAvailableBiomaterialsMessage {
            get {
                return ResourceManager.GetString("NotHaveAvailableBiomaterialsMessage", resourceCulture);
            }
        }
        
        internal static string PositionsReportBiomaterialText {
            get {
                return ResourceManager.GetString("PositionsReportBiomaterialText", resourceCulture);
            }
        }
        
        internal static string PositionsReportHeaderText {
            get {
                return ResourceManager.GetString("PositionsReportHeaderText", resourceCulture);
            }
        }
        
        internal static string PositionsReportMethodicText {
            get {
                return ResourceManager.GetString("PositionsReportMethodicText", resourceCulture);
            }
        }
        
        internal static string PositionsReportMixtureText {
            get {
                return ResourceManager.GetString("PositionsReportMixtureText", resourceCulture);
            }
        }
        
        internal static string PositionsReportSampleText {
            get {
                return ResourceManager.GetString("PositionsReportSampleText", resourceCulture);
            }
        }
        
        internal static string PositionsReportTaskText {
            get {
                return ResourceManager.GetString("PositionsReportTaskText", resourceCulture);
            }
        }
        
        internal static string Printing {
            get {
                return ResourceManager.GetString("Printing", resourceCulture);
            }
        }
        
        internal static string ReasonWord {
            get {
                return ResourceManager.GetString("ReasonWord", resourceCulture);
            }
        }
        
        internal static string ReservedPositionText {
            get {
                return ResourceManager.GetString("ReservedPositionText", resourceCulture);
            }
        }
        
        internal static string SampleAlreadyExistsWarning {
            get {
                return ResourceManager.GetString("SampleAlreadyExistsWarning", resourceCulture);
            }
        }
        
        internal static string SampleExistError {
            get {
                return ResourceManager.GetString("SampleExistError", resourceCulture);
            }
        }
        
        internal static string ShowBiomaterialsText {
            get {
                return ResourceManager.GetString("ShowBiomaterialsText", resourceCulture);
            }
        }
        
        internal static string ShowColorsText {
            get {
                return ResourceManager.GetString("ShowColorsText", resourceCulture);
            }
        }
        
        internal static string ShowMethodicCodesText {
            get {
                return ResourceManager.GetString("ShowMethodicCodesText", resourceCulture);
            }
        }
        
        internal static string TaskHasAuthorisedResults {
            get {
                return ResourceManager.GetString("TaskHasAuthorisedResults", resourceCulture);
            }
        }
        
        internal static string TaskNameText {
            get {
                return ResourceManager.GetString("TaskNameText", resourceCulture);
            }
        }
        
        internal static string TaskReportErrorText {
            get {
                return ResourceManager.GetString("TaskReportErrorText", resourceCulture);
            }
        }
        
        internal static string WaitMessage {
            get {
                return ResourceManager.GetString("WaitMessage", resourceCulture);
            }
        }
        
        internal static string WarningWord {
            get {
                return ResourceManager.GetString("WarningWord", resourceCulture);
            }
        }
    }
}
