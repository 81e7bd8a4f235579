namespace EVVIVIO.Recorder.Mvvm.Localization {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("EVVIVIO.Recorder.Mvvm.Localization.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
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
        public static string Action_Click {
            get {
                return ResourceManager.GetString("Action_Click", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string (its text is lost: the key stands as text).
        /// </summary>
        public static string Action_ClickElement {
            get {
                return ResourceManager.GetString("Action_ClickElement", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string (its text is lost: the key stands as text).
        /// </summary>
        public static string Action_TypeText {
            get {
                return ResourceManager.GetString("Action_TypeText", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string (its text is lost: the key stands as text).
        /// </summary>
        public static string Action_TypeTextIntoElement {
            get {
                return ResourceManager.GetString("Action_TypeTextIntoElement", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string (its text is lost: the key stands as text).
        /// </summary>
        public static string FailedToHighlightElement {
            get {
                return ResourceManager.GetString("FailedToHighlightElement", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string (its text is lost: the key stands as text).
        /// </summary>
        public static string MatchingElementsFormat {
            get {
                return ResourceManager.GetString("MatchingElementsFormat", resourceCulture);
            }
        }
    }
}
