namespace Web.Core.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("Web.Core.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string (its text is lost: the key stands as text).
        /// </summary>
        public static string Error_TabIsNotFound {
            get {
                return ResourceManager.GetString("Error_TabIsNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string (its text is lost: the key stands as text).
        /// </summary>
        public static string Error_TabUrlNotFound {
            get {
                return ResourceManager.GetString("Error_TabUrlNotFound", resourceCulture);
            }
        }
        
        /// <summary>RuntimerKind_Description</summary>
        public static string RuntimerKind_Description {
            get {
                return ResourceManager.GetString("RuntimerKind_Description", resourceCulture);
            }
        }
        
        /// <summary>RuntimerKind_ScreenName</summary>
        public static string RuntimerKind_ScreenName {
            get {
                return ResourceManager.GetString("RuntimerKind_ScreenName", resourceCulture);
            }
        }
    }
}
