namespace DeviceHighDriverLib.Properties {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и пр.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Возврат кэшированного экземпляра ResourceManager, созданного данным классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("DeviceHighDriverLib.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Возвращает значения перезаписанной текущим потоком свойства CurrentUICulture
        ///   текущего потока для всех обращений к ресурсу с помощью этого класса ресурса со строгой типизацией.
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
        
        /// <summary>
        ///   Получает строку, аналогичную Результаты одного из биоматериалов не получены. Строим лекарственные кривые по имеющимся данным, возможно потерянные значения интерпретированы как &lt;LLOQ?.
        /// </summary>
        internal static string BioerNotEnoughDataMessage {
            get {
                return ResourceManager.GetString("BioerNotEnoughDataMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Получает строку, аналогичную Во время проведения анализа реагент пробирки в положении {0} был изменен, но это допускается (условно обязательный реагент).
        /// </summary>
        internal static string E_ReagentConstraint_ConditionnalyRequired {
            get {
                return ResourceManager.GetString("E_ReagentConstraint_ConditionnalyRequired", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Получает строку, аналогичную Во время проведения анализа реагент пробирки в положении {0} был изменен, но реагент не предусмотрен данной методикой (обязательного реагента нет).
        /// </summary>
        internal static string E_ReagentConstraint_NotRequired {
            get {
                return ResourceManager.GetString("E_ReagentConstraint_NotRequired", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Получает строку, аналогичную Во время проведения анализа реагент пробирки в положении {0} был изменен, что недопустимо для методики.
        /// </summary>
        internal static string E_ReagentConstraint_Required {
            get {
                return ResourceManager.GetString("E_ReagentConstraint_Required", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Получает строку, аналогичную Не удалось открыть задание. Перепакуйте задание или свяжитесь с разработчиком..
        /// </summary>
        internal static string ErrorOpeningTaskMessage {
            get {
                return ResourceManager.GetString("ErrorOpeningTaskMessage", resourceCulture);
            }
        }
    }
}
