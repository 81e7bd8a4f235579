namespace EVVIVIO.Recorder.Desktop.Localization {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    public class UI {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal UI() {
        }
        
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("EVVIVIO.Recorder.Desktop.Localization.UI", typeof(UI).Assembly);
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
        public static string MatchingElementsFormat {
            get {
                return ResourceManager.GetString("MatchingElementsFormat", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string (its text is lost: the key stands as text).
        /// </summary>
        public static string PickerWindow_CancelAndClose {
            get {
                return ResourceManager.GetString("PickerWindow_CancelAndClose", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string (its text is lost: the key stands as text).
        /// </summary>
        public static string PickerWindow_CheckXPath {
            get {
                return ResourceManager.GetString("PickerWindow_CheckXPath", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string (its text is lost: the key stands as text).
        /// </summary>
        public static string PickerWindow_ElementScreenshot {
            get {
                return ResourceManager.GetString("PickerWindow_ElementScreenshot", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string (its text is lost: the key stands as text).
        /// </summary>
        public static string PickerWindow_HelpDescription {
            get {
                return ResourceManager.GetString("PickerWindow_HelpDescription", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string (its text is lost: the key stands as text).
        /// </summary>
        public static string PickerWindow_PickAnElement {
            get {
                return ResourceManager.GetString("PickerWindow_PickAnElement", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string (its text is lost: the key stands as text).
        /// </summary>
        public static string PickerWindow_ReduceButton {
            get {
                return ResourceManager.GetString("PickerWindow_ReduceButton", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string (its text is lost: the key stands as text).
        /// </summary>
        public static string PickerWindow_ReduceExecuting_HelpDescription {
            get {
                return ResourceManager.GetString("PickerWindow_ReduceExecuting_HelpDescription", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string (its text is lost: the key stands as text).
        /// </summary>
        public static string PickerWindow_ReverseXPathsCheckBox {
            get {
                return ResourceManager.GetString("PickerWindow_ReverseXPathsCheckBox", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string (its text is lost: the key stands as text).
        /// </summary>
        public static string SaveAndClose {
            get {
                return ResourceManager.GetString("SaveAndClose", resourceCulture);
            }
        }
    }
}
