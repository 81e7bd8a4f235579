namespace Activities.HTTP.Properties {
    using System;
    
    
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Activities.HTTP.Properties.Resources", typeof(Resources).Assembly);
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
        ///   Поиск локализованной строки, похожей на Type URL-address.
        /// </summary>
        internal static string HTTPBase_Path {
            get {
                return ResourceManager.GetString("HTTPBase_Path", resourceCulture);
            }
        }

        /// <summary>
        ///  Поиск локализованной строки, похожей на Тип контента для установки в headers.
        /// </summary>
        internal static string HTTPResponses_ContenDataType_Description {
            get {
                return ResourceManager.GetString("HTTPResponses_ContenDataType_Description", resourceCulture);
            }
        }

        /// <summary>
        /// Поиск локализованной строки, похожей на Тип контента.
        /// </summary>
        internal static string HTTPResponses_ContenDataType_ScreenName {
            get {
                return ResourceManager.GetString("HTTPResponses_ContenDataType_ScreenName", resourceCulture);
            }
        }

        /// <summary>
        /// Поиск локализованной строки, похожей на Полученный буфер работы.
        /// </summary>
        internal static string HTTPResponses_ContentResult_Description {
            get {
                return ResourceManager.GetString("HTTPResponses_ContentResult_Description", resourceCulture);
            }
        }

        /// <summary>
        /// Поиск локализованной строки, похожей на Буфер контента.
        /// </summary>
        internal static string HTTPResponses_ContentResult_ScreenName {
            get {
                return ResourceManager.GetString("HTTPResponses_ContentResult_ScreenName", resourceCulture);
            }
        }

        /// <summary>
        /// Поиск локализованной строки, похожей на Описание коннекта.
        /// </summary>
        internal static string HTTPResponses_Description {
            get {
                return ResourceManager.GetString("HTTPResponses_Description", resourceCulture);
            }
        }

        /// <summary>
        ///   Поиск локализованной строки, похожей на Пропустить проверку SSL сертификата.
        /// </summary>
        internal static string HTTPResponses_DisableSslValidation_Description {
            get {
                return ResourceManager.GetString("HTTPResponses_DisableSslValidation_Description", resourceCulture);
            }
        }

        /// <summary>
        ///   Поиск локализованной строки, похожей на DisableSslValidation.
        /// </summary>
        internal static string HTTPResponses_DisableSslValidation_ScreenName {
            get {
                return ResourceManager.GetString("HTTPResponses_DisableSslValidation_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Кодировка данных, которые мы читаем из файла.
        /// </summary>
        internal static string HTTPResponses_Encode_Description {
            get {
                return ResourceManager.GetString("HTTPResponses_Encode_Description", resourceCulture);
            }
        }

        /// <summary>
        ///   Поиск локализованной строки, похожей на Кодировка.
        /// </summary>
        internal static string HTTPResponses_Encode_ScreenName {
            get {
                return ResourceManager.GetString("HTTPResponses_Encode_ScreenName", resourceCulture);
            }
        }

        /// <summary>
        ///   Поиск локализованной строки, похожей на Не удалось добавить заголовки.
        /// </summary>
        internal static string HTTPResponses_FailedToAddHeader {
            get {
                return ResourceManager.GetString("HTTPResponses_FailedToAddHeader", resourceCulture);
            }
        }

        /// <summary>
        /// Поиск локализованной строки, похожей на Имя файлов для отправки.
        /// </summary>
        internal static string HTTPResponses_FileNames_Description {
            get {
                return ResourceManager.GetString("HTTPResponses_FileNames_Description", resourceCulture);
            }
        }

        /// <summary>
        /// Поиск локализованной строки, похожей на FileNames.
        /// </summary>
        internal static string HTTPResponses_FileNames_ScreenName {
            get {
                return ResourceManager.GetString("HTTPResponses_FileNames_ScreenName", resourceCulture);
            }
        }

        /// <summary>
        /// Поиск локализованной строки, похожей на Не найден файл.
        /// </summary>
        internal static string HTTPResponses_FileNotFound_Exception {
            get {
                return ResourceManager.GetString("HTTPResponses_FileNotFound_Exception", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на HTTP заголовки запроса.
        /// </summary>
        internal static string HTTPResponses_Headers_Description {
            get {
                return ResourceManager.GetString("HTTPResponses_Headers_Description", resourceCulture);
            }
        }

        /// <summary>
        ///   Поиск локализованной строки, похожей на HTTP headers запроса (ключ значение ключ значение).
        /// </summary>
        internal static string HTTPResponses_Headers_ScreenName {
            get {
                return ResourceManager.GetString("HTTPResponses_Headers_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        /// Поиск локализованной строки, похожей на HTTP headers от ответа запроса.
        /// </summary>
        internal static string HTTPResponses_HeadersResult_Description {
            get {
                return ResourceManager.GetString("HTTPResponses_HeadersResult_Description", resourceCulture);
            }
        }

        /// <summary>
        /// Поиск локализованной строки, похожей на HTTP Headers. 
        /// </summary>
        internal static string HTTPResponses_HeadersResult_ScreenName {
            get {
                return ResourceManager.GetString("HTTPResponses_HeadersResult_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Тип запроса HTTP.
        /// </summary>
        internal static string HTTPResponses_Method_Description {
            get {
                return ResourceManager.GetString("HTTPResponses_Method_Description", resourceCulture);
            }
        }

        /// <summary>
        ///   Поиск локализованной строки, похожей на HTTP запрос.
        /// </summary>
        internal static string HTTPResponses_Method_ScreenName {
            get {
                return ResourceManager.GetString("HTTPResponses_Method_ScreenName", resourceCulture);
            }
        }

        /// <summary>
        ///   Поиск локализованной строки, похожей на Вернуть контент строковым значением.
        /// </summary>
        internal static string HTTPResponses_Option0 {
            get {
                return ResourceManager.GetString("HTTPResponses_Option0", resourceCulture);
            }
        }

        /// <summary>
        /// Поиск локализованной строки, похожей на Вернуть данные строковым значением.
        /// </summary>
        internal static string HTTPResponses_Option0_Description {
            get {
                return ResourceManager.GetString("HTTPResponses_Option0_Description", resourceCulture);
            }
        }

        /// <summary>
        ///   Поиск локализованной строки, похожей на Строка.
        /// </summary>
        internal static string HTTPResponses_Option1 {
            get {
                return ResourceManager.GetString("HTTPResponses_Option1", resourceCulture);
            }
        }

        /// <summary>
        /// Поиск локализованной строки, похожей на Вернуть данные байтовым массивом.
        /// </summary>
        internal static string HTTPResponses_Option1_Description {
            get {
                return ResourceManager.GetString("HTTPResponses_Option1_Description", resourceCulture);
            }
        }

        /// <summary>
        /// Поиск локализованной строки, похожей на Пример /Root или Root.
        /// </summary>
        internal static string HTTPResponses_PathToFile_Description {
            get {
                return ResourceManager.GetString("HTTPResponses_PathToFile_Description", resourceCulture);
            }
        }

        /// <summary>
        /// Поиск локализованной строки, похожей на PathToFile.
        /// </summary>
        internal static string HTTPResponses_PathToFile_ScreenName {
            get {
                return ResourceManager.GetString("HTTPResponses_PathToFile_ScreenName", resourceCulture);
            }
        }

        /// <summary>
        ///   Поиск локализованной строки, похожей на Данные для отправки.
        /// </summary>
        internal static string HTTPResponses_PostData_Description {
            get {
                return ResourceManager.GetString("HTTPResponses_PostData_Description", resourceCulture);
            }
        }

        /// <summary>
        ///   Поиск локализованной строки, похожей на Данные отправки.
        /// </summary>
        internal static string HTTPResponses_PostData_ScreenName {
            get {
                return ResourceManager.GetString("HTTPResponses_PostData_ScreenName", resourceCulture);
            }
        }

        /// <summary>
        /// Поиск локализованной строки, похожей на .
        /// </summary>
        internal static string HTTPResponses_PostDataWithFile_Description {
            get {
                return ResourceManager.GetString("HTTPResponses_PostDataWithFile_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на При отправке данных по HTTP нам нужно указать URI адрес .
        /// </summary>
        internal static string HTTPResponses_Representation {
            get {
                return ResourceManager.GetString("HTTPResponses_Representation", resourceCulture);
            }
        }

        /// <summary>
        ///   Поиск локализованной строки, похожей на Вернуть данные строковым значением.
        /// </summary>
        internal static string HTTPResponses_Representation_Option0 {
            get {
                return ResourceManager.GetString("HTTPResponses_Representation_Option0", resourceCulture);
            }
        }

        /// <summary>
        ///   Поиск локализованной строки, похожей на Вернуть данные байтовым массивом.
        /// </summary>
        internal static string HTTPResponses_Representation_Option1 {
            get {
                return ResourceManager.GetString("HTTPResponses_Representation_Option1", resourceCulture);
            }
        }

        /// <summary>
        ///   Поиск локализованной строки, похожей на Ошибка выполнения.
        /// </summary>
        internal static string HTTPResponses_RuntimeException_Description {
            get {
                return ResourceManager.GetString("HTTPResponses_RuntimeException_Description", resourceCulture);
            }
        }

        /// <summary>
        ///   Поиск локализованной строки, похожей на RuntimeException.
        /// </summary>
        internal static string HTTPResponses_RuntimeException_ScreenName {
            get {
                return ResourceManager.GetString("HTTPResponses_RuntimeException_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на HTTP.
        /// </summary>
        internal static string HTTPResponses_ScreenName {
            get {
                return ResourceManager.GetString("HTTPResponses_ScreenName", resourceCulture);
            }
        }

        /// <summary>
        ///   Поиск локализованной строки, похожей на HTTP status result.
        /// </summary>
        internal static string HTTPResponses_Status_Description {
            get {
                return ResourceManager.GetString("HTTPResponses_Status_Description", resourceCulture);
            }
        }

        /// <summary>
        /// Поиск локализованной строки, похожей на HTTP status result.
        /// </summary>
        internal static string HTTPResponses_Status_ScreenName {
            get {
                return ResourceManager.GetString("HTTPResponses_Status_ScreenName", resourceCulture);
            }
        }

        /// <summary>
        ///   Поиск локализованной строки, похожей на Таймаут ожидания ответа.
        /// </summary>
        internal static string HTTPResponses_Timeout_Description {
            get {
                return ResourceManager.GetString("HTTPResponses_Timeout_Description", resourceCulture);
            }
        }

        /// <summary>
        ///   Поиск локализованной строки, похожей на Таймаут.
        /// </summary>
        internal static string HTTPResponses_Timeout_ScreenName {
            get {
                return ResourceManager.GetString("HTTPResponses_Timeout_ScreenName", resourceCulture);
            }
        }

        /// <summary>
        ///   Поиск локализованной строки, похожей на URI к которому нам необходимо отправить запрос.
        /// </summary>
        internal static string HTTPResponses_Url_Description {
            get {
                return ResourceManager.GetString("HTTPResponses_Url_Description", resourceCulture);
            }
        }

        /// <summary>
        ///   Поиск локализованной строки, похожей на URL Address.
        /// </summary>
        internal static string HTTPResponses_Url_ScreenName {
            get {
                return ResourceManager.GetString("HTTPResponses_Url_ScreenName", resourceCulture);
            }
        }

        /// <summary>
        ///   Поиск локализованной строки, похожей на Передать текущие UserName и Password.
        /// </summary>
        internal static string HTTPResponses_UseDefaultNetworkCredentials_Description {
            get {
                return ResourceManager.GetString("HTTPResponses_UseDefaultNetworkCredentials_Description", resourceCulture);
            }
        }

        /// <summary>
        ///   Поиск локализованной строки, похожей на UseDefaultNetworkCredentials.
        /// </summary>
        internal static string HTTPResponses_UseDefaultNetworkCredentials_ScreenName {
            get {
                return ResourceManager.GetString("HTTPResponses_UseDefaultNetworkCredentials_ScreenName", resourceCulture);
            }
        }
    }
}
