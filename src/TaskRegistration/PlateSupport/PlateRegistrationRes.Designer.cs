namespace DeviceHighDriverLib.TaskRegistration.PlateSupport {
    /// <summary>
    ///   Класс ресурса со строгим типом для поиска локализованных строк и пр.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class PlateRegistrationRes {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal PlateRegistrationRes() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("DeviceHighDriverLib.TaskRegistration.PlateSupport.PlateRegistrationRes", typeof(PlateRegistrationRes).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Перезаписывает свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурса со строгим типом.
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
        ///   Ищет локализованную строку, похожую на Биоматериал.
        /// </summary>
        internal static string BiomaterialBtnText {
            get {
                return ResourceManager.GetString("BiomaterialBtnText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Биоматериал.
        /// </summary>
        internal static string BiomaterialEditText {
            get {
                return ResourceManager.GetString("BiomaterialEditText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Рассчитать и привязать реакционные смеси.
        /// </summary>
        internal static string CalculateBtnToolTip {
            get {
                return ResourceManager.GetString("CalculateBtnToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Удалить методики.
        /// </summary>
        internal static string ClearSelectedText {
            get {
                return ResourceManager.GetString("ClearSelectedText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Очистить.
        /// </summary>
        internal static string ClearWord {
            get {
                return ResourceManager.GetString("ClearWord", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Серия методик.
        /// </summary>
        internal static string CompatibilityGroupText {
            get {
                return ResourceManager.GetString("CompatibilityGroupText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Вы точно уверены, что хотите очистить выбранные позиции?.
        /// </summary>
        internal static string ConfirmClearPositionsMessage {
            get {
                return ResourceManager.GetString("ConfirmClearPositionsMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Вы точно уверены, что хотите удалить методики с выбранных позиций?.
        /// </summary>
        internal static string ConfirmClearSelectedPositionsMessage {
            get {
                return ResourceManager.GetString("ConfirmClearSelectedPositionsMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Горизонтальное.
        /// </summary>
        internal static string CursorDirection_Horizontal {
            get {
                return ResourceManager.GetString("CursorDirection_Horizontal", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Вертикальное.
        /// </summary>
        internal static string CursorDirection_Vertical {
            get {
                return ResourceManager.GetString("CursorDirection_Vertical", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выбрано позиций с методиками: {0}.
        /// </summary>
        internal static string DeleteSelectedSamplesInPositionsBtnToolTip {
            get {
                return ResourceManager.GetString("DeleteSelectedSamplesInPositionsBtnToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Комментарии.
        /// </summary>
        internal static string EditCommentsText {
            get {
                return ResourceManager.GetString("EditCommentsText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Уведомления пользователя.
        /// </summary>
        internal static string EmailInfoBtnText {
            get {
                return ResourceManager.GetString("EmailInfoBtnText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Экспорт задания.
        /// </summary>
        internal static string ExportTaskBtnToolTip {
            get {
                return ResourceManager.GetString("ExportTaskBtnToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Индекс первой пробирки .
        /// </summary>
        internal static string FirstIndexText {
            get {
                return ResourceManager.GetString("FirstIndexText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на по  горизонтали .
        /// </summary>
        internal static string HorizontalOrientationWord {
            get {
                return ResourceManager.GetString("HorizontalOrientationWord", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Для настройки задачи введите наименование и дату (если отличается от
        ///текущей) и укажите необходимые методики..
        /// </summary>
        internal static string HowToSetupTaskMessage {
            get {
                return ResourceManager.GetString("HowToSetupTaskMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Внимание.
        /// </summary>
        internal static string HowToSetupTaskMessageTitle {
            get {
                return ResourceManager.GetString("HowToSetupTaskMessageTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Включить в задание.
        /// </summary>
        internal static string IsRequiredText {
            get {
                return ResourceManager.GetString("IsRequiredText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Реагенты.
        /// </summary>
        internal static string MethodicReagentsEditText {
            get {
                return ResourceManager.GetString("MethodicReagentsEditText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Образцы .
        /// </summary>
        internal static string MethodicSamplesEditText {
            get {
                return ResourceManager.GetString("MethodicSamplesEditText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сокращенное название .
        /// </summary>
        internal static string MethodicShortNameText {
            get {
                return ResourceManager.GetString("MethodicShortNameText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выбранная методика имеет статус {0}. Выберите методики в статусе
        ///Обкатка/Рабочая и попробуйте снова..
        /// </summary>
        internal static string MethodicStatusWarningMessage {
            get {
                return ResourceManager.GetString("MethodicStatusWarningMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Методики.
        /// </summary>
        internal static string MethodicsWord {
            get {
                return ResourceManager.GetString("MethodicsWord", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Смеси.
        /// </summary>
        internal static string MixesWord {
            get {
                return ResourceManager.GetString("MixesWord", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Название.
        /// </summary>
        internal static string NameWord {
            get {
                return ResourceManager.GetString("NameWord", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не использовать края.
        /// </summary>
        internal static string NotUseEdgesText {
            get {
                return ResourceManager.GetString("NotUseEdgesText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Культуральный планшет с реакционными смесями.
        /// </summary>
        internal static string OrderWord {
            get {
                return ResourceManager.GetString("OrderWord", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ориентация чтения штуцеров первого ряда.
        /// </summary>
        internal static string OrientationText {
            get {
                return ResourceManager.GetString("OrientationText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Разместить список.
        /// </summary>
        internal static string PlaceListBtnText {
            get {
                return ResourceManager.GetString("PlaceListBtnText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Размещение.
        /// </summary>
        internal static string PlacementEditText {
            get {
                return ResourceManager.GetString("PlacementEditText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Размещение.
        /// </summary>
        internal static string PlacementText {
            get {
                return ResourceManager.GetString("PlacementText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Разместить требуемые реагенты.
        /// </summary>
        internal static string PlaceRequiredReagentsText {
            get {
                return ResourceManager.GetString("PlaceRequiredReagentsText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на План.
        /// </summary>
        internal static string PlateBtnText {
            get {
                return ResourceManager.GetString("PlateBtnText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на План культурального планшета .
        /// </summary>
        internal static string PlateGrpBoxHeaderText {
            get {
                return ResourceManager.GetString("PlateGrpBoxHeaderText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Префикс .
        /// </summary>
        internal static string PrefixWord {
            get {
                return ResourceManager.GetString("PrefixWord", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Печать.
        /// </summary>
        internal static string PrintTaskText {
            get {
                return ResourceManager.GetString("PrintTaskText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Номер штуцера N первого ряда .
        /// </summary>
        internal static string ReactionBlockText {
            get {
                return ResourceManager.GetString("ReactionBlockText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Рег. схема методики для реагентов.
        /// </summary>
        internal static string ReagentSerieText {
            get {
                return ResourceManager.GetString("ReagentSerieText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Регистрировать новые образцы.
        /// </summary>
        internal static string RegisterNewSampleEditText {
            get {
                return ResourceManager.GetString("RegisterNewSampleEditText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Регистрировать новую серию.
        /// </summary>
        internal static string RegisterNewSerie {
            get {
                return ResourceManager.GetString("RegisterNewSerie", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Дата регистрации .
        /// </summary>
        internal static string RegistrationDateText {
            get {
                return ResourceManager.GetString("RegistrationDateText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Отметить выбранные позиции как занятые.
        /// </summary>
        internal static string ReserveSelectedPositionsText {
            get {
                return ResourceManager.GetString("ReserveSelectedPositionsText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Резервируемые.
        /// </summary>
        internal static string ReserveWord {
            get {
                return ResourceManager.GetString("ReserveWord", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Запустить на выполнение.
        /// </summary>
        internal static string RunBtnToolTip {
            get {
                return ResourceManager.GetString("RunBtnToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Штриходы.
        /// </summary>
        internal static string SampleIdText {
            get {
                return ResourceManager.GetString("SampleIdText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Названия.
        /// </summary>
        internal static string ShowPlateNamesBtnText {
            get {
                return ResourceManager.GetString("ShowPlateNamesBtnText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Статус.
        /// </summary>
        internal static string StatusWord {
            get {
                return ResourceManager.GetString("StatusWord", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Название задания .
        /// </summary>
        internal static string TaskNameText {
            get {
                return ResourceManager.GetString("TaskNameText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Тип.
        /// </summary>
        internal static string TypeWord {
            get {
                return ResourceManager.GetString("TypeWord", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на по вертикали .
        /// </summary>
        internal static string VerticalOrientationWord {
            get {
                return ResourceManager.GetString("VerticalOrientationWord", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Внимание.
        /// </summary>
        internal static string WarningWord {
            get {
                return ResourceManager.GetString("WarningWord", resourceCulture);
            }
        }
    }
}
