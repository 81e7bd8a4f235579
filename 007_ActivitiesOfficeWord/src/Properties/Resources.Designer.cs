namespace Activities.Office.Word.Properties {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и т.д.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Возврат кэшированного экземпляра ResourceManager, используемого этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Activities.Office.Word.Properties.Resources", typeof(Resources).Assembly);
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
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Файл не найден.
        /// </summary>
        internal static string FileNotFoundException {
            get {
                return ResourceManager.GetString("FileNotFoundException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Заполняет все таблицы Word фигуры.
        /// </summary>
        internal static string FillTables_Description {
            get {
                return ResourceManager.GetString("FillTables_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Заполнить таблицы Word &quot;{PATH}&quot;.
        /// </summary>
        internal static string FillTables_Representation {
            get {
                return ResourceManager.GetString("FillTables_Representation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Заполнить таблицы Word.
        /// </summary>
        internal static string FillTables_ScreenName {
            get {
                return ResourceManager.GetString("FillTables_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Таблицы для заполнения (одна таблица или список таблиц).
        /// </summary>
        internal static string FillTables_Tables_Description {
            get {
                return ResourceManager.GetString("FillTables_Tables_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Таблицы для заполнения.
        /// </summary>
        internal static string FillTables_Tables_ScreenName {
            get {
                return ResourceManager.GetString("FillTables_Tables_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Читает таблицы Word в DataTable.
        /// </summary>
        internal static string ReadTables_Description {
            get {
                return ResourceManager.GetString("ReadTables_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Прочитать таблицы Word &quot;{PATH}&quot;.
        /// </summary>
        internal static string ReadTables_Representation {
            get {
                return ResourceManager.GetString("ReadTables_Representation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Массив прочитанных таблиц Word.
        /// </summary>
        internal static string ReadTables_Result_Description {
            get {
                return ResourceManager.GetString("ReadTables_Result_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Массив DataTable.
        /// </summary>
        internal static string ReadTables_Result_ScreenName {
            get {
                return ResourceManager.GetString("ReadTables_Result_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Прочитать таблицы Word.
        /// </summary>
        internal static string ReadTables_ScreenName {
            get {
                return ResourceManager.GetString("ReadTables_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сохранять нумерацию (при наличии).
        /// </summary>
        internal static string ReadText_AddNumbering_Description {
            get {
                return ResourceManager.GetString("ReadText_AddNumbering_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сохранять нумерацию.
        /// </summary>
        internal static string ReadText_AddNumbering_ScreenName {
            get {
                return ResourceManager.GetString("ReadText_AddNumbering_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Возвращает текст из файла Word.
        /// </summary>
        internal static string ReadText_Description {
            get {
                return ResourceManager.GetString("ReadText_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Читает текст из файла &quot;{PATH}&quot;.
        /// </summary>
        internal static string ReadText_Representation {
            get {
                return ResourceManager.GetString("ReadText_Representation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Чтение текста из Word.
        /// </summary>
        internal static string ReadText_ScreenName {
            get {
                return ResourceManager.GetString("ReadText_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Текст, полученный из файла.
        /// </summary>
        internal static string ReadText_Text_Description {
            get {
                return ResourceManager.GetString("ReadText_Text_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Прочитанный текст.
        /// </summary>
        internal static string ReadText_Text_ScreenName {
            get {
                return ResourceManager.GetString("ReadText_Text_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Заменяет один текст на другой в файле Word.
        /// </summary>
        internal static string ReplaceText_Description {
            get {
                return ResourceManager.GetString("ReplaceText_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Учитывать регистр.
        /// </summary>
        internal static string ReplaceText_MatchCase_Description {
            get {
                return ResourceManager.GetString("ReplaceText_MatchCase_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Учитывать регистр.
        /// </summary>
        internal static string ReplaceText_MatchCase_ScreenName {
            get {
                return ResourceManager.GetString("ReplaceText_MatchCase_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Новое значение.
        /// </summary>
        internal static string ReplaceText_NewValue_Description {
            get {
                return ResourceManager.GetString("ReplaceText_NewValue_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Значение для вставки.
        /// </summary>
        internal static string ReplaceText_NewValue_ScreenName {
            get {
                return ResourceManager.GetString("ReplaceText_NewValue_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Старое значение.
        /// </summary>
        internal static string ReplaceText_OldValue_Description {
            get {
                return ResourceManager.GetString("ReplaceText_OldValue_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Значение для замены.
        /// </summary>
        internal static string ReplaceText_OldValue_ScreenName {
            get {
                return ResourceManager.GetString("ReplaceText_OldValue_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Заменить текст в файле Word &quot;{PATH}&quot;.
        /// </summary>
        internal static string ReplaceText_Representation {
            get {
                return ResourceManager.GetString("ReplaceText_Representation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Замена текста в Word.
        /// </summary>
        internal static string ReplaceText_ScreenName {
            get {
                return ResourceManager.GetString("ReplaceText_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Использовать групповые знаки.
        /// </summary>
        internal static string ReplaceText_UseWildcards_Description {
            get {
                return ResourceManager.GetString("ReplaceText_UseWildcards_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Использовать групповые знаки.
        /// </summary>
        internal static string ReplaceText_UseWildcards_ScreenName {
            get {
                return ResourceManager.GetString("ReplaceText_UseWildcards_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Путь к файлу Word.
        /// </summary>
        internal static string WordActivityBase_Path {
            get {
                return ResourceManager.GetString("WordActivityBase_Path", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Таймаут ожидания ответа Excel (в секундах).
        /// </summary>
        internal static string WordActivityBase_Timeout_Description {
            get {
                return ResourceManager.GetString("WordActivityBase_Timeout_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не получен ответ от Excel за отведенное время.
        /// </summary>
        internal static string WordActivityBase_Timeout_Exception {
            get {
                return ResourceManager.GetString("WordActivityBase_Timeout_Exception", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Таймаут ожидания ответа Excel не может быть меньше нуля.
        /// </summary>
        internal static string WordActivityBase_Timeout_LesserThanZeroException {
            get {
                return ResourceManager.GetString("WordActivityBase_Timeout_LesserThanZeroException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Таймаут ожидания ответа Excel.
        /// </summary>
        internal static string WordActivityBase_Timeout_ScreenName {
            get {
                return ResourceManager.GetString("WordActivityBase_Timeout_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Файл, который следует открыть..
        /// </summary>
        internal static string WordActivityBase_WordFilePath_Description {
            get {
                return ResourceManager.GetString("WordActivityBase_WordFilePath_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Файл.
        /// </summary>
        internal static string WordActivityBase_WordFilePath_ScreenName {
            get {
                return ResourceManager.GetString("WordActivityBase_WordFilePath_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сохраняет открытый файл под новым именем.
        /// </summary>
        internal static string WordSaveAs_Description {
            get {
                return ResourceManager.GetString("WordSaveAs_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Новое имя и место сохранения.
        /// </summary>
        internal static string WordSaveAs_NewName_Description {
            get {
                return ResourceManager.GetString("WordSaveAs_NewName_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Новое имя.
        /// </summary>
        internal static string WordSaveAs_NewName_ScreenName {
            get {
                return ResourceManager.GetString("WordSaveAs_NewName_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сохранить &quot;{PATH}&quot; как &quot;{NewName}&quot;.
        /// </summary>
        internal static string WordSaveAs_Representation {
            get {
                return ResourceManager.GetString("WordSaveAs_Representation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Формат.
        /// </summary>
        internal static string WordSaveAs_SaveFormat_Description {
            get {
                return ResourceManager.GetString("WordSaveAs_SaveFormat_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Формат.
        /// </summary>
        internal static string WordSaveAs_SaveFormat_ScreenName {
            get {
                return ResourceManager.GetString("WordSaveAs_SaveFormat_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сохранение Word файла.
        /// </summary>
        internal static string WordSaveAs_ScreenName {
            get {
                return ResourceManager.GetString("WordSaveAs_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Запись текста в файл Word.
        /// </summary>
        internal static string WriteText_Description {
            get {
                return ResourceManager.GetString("WriteText_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Записывает текст &quot;{Text}&quot; в файл Word &quot;{PATH}&quot;.
        /// </summary>
        internal static string WriteText_Representation {
            get {
                return ResourceManager.GetString("WriteText_Representation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Переписать весь текст в файле Word.
        /// </summary>
        internal static string WriteText_Rewrite_Description {
            get {
                return ResourceManager.GetString("WriteText_Rewrite_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Переписать.
        /// </summary>
        internal static string WriteText_Rewrite_ScreenName {
            get {
                return ResourceManager.GetString("WriteText_Rewrite_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Запись текста в файл Word.
        /// </summary>
        internal static string WriteText_ScreenName {
            get {
                return ResourceManager.GetString("WriteText_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Текст для записи в файл.
        /// </summary>
        internal static string WriteText_Text_Description {
            get {
                return ResourceManager.GetString("WriteText_Text_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Текст для записи.
        /// </summary>
        internal static string WriteText_Text_ScreenName {
            get {
                return ResourceManager.GetString("WriteText_Text_ScreenName", resourceCulture);
            }
        }
    }
}
