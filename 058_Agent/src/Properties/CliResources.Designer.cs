namespace Agent.Properties {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и т.д.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и перезапустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class CliResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal CliResources() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Agent.Properties.CliResources", typeof(CliResources).Assembly);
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
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        /// <summary>
        ///   Поиск локализованной строки, похожей на ConnectOptions.
        /// </summary>
        public static string ConnectOptions {
            get {
                return ResourceManager.GetString("ConnectOptions", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Idenific agent.
        /// </summary>
        public static string ConnectOptions_AgentUid {
            get {
                return ResourceManager.GetString("ConnectOptions_AgentUid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на AutoConnect option.
        /// </summary>
        public static string ConnectOptions_AutoConnect {
            get {
                return ResourceManager.GetString("ConnectOptions_AutoConnect", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Url target host.
        /// </summary>
        public static string ConnectOptions_ConnectionUrl {
            get {
                return ResourceManager.GetString("ConnectOptions_ConnectionUrl", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Enable alternate session authentication.
        /// </summary>
        public static string ConnectOptions_LegacySessionAuth {
            get {
                return ResourceManager.GetString("ConnectOptions_LegacySessionAuth", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на RunOptions.
        /// </summary>
        public static string RunOptions {
            get {
                return ResourceManager.GetString("RunOptions", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Поиск локализованной строки, похожей на Skip RDP launch.
        /// </summary>
        public static string SkipRDPLaunch {
            get {
                return ResourceManager.GetString("SkipRDPLaunch", resourceCulture);
            }
        }
    }
}
