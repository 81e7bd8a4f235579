namespace VALVINOR.Properties {
    using System;
    
    
    /// <summary>
    ///   Eine stark typisierte Ressourcenklasse zum Suchen von lokalisierten Zeichenfolgen usw.
    /// </summary>
    // Diese Klasse wurde von der StronglyTypedResourceBuilder
    // automatisch generiert.
    // Um einen Member hinzuzufügen oder zu entfernen, bearbeiten Sie die .ResX-Datei und führen dann ResGen
    // mit der /str-Option erneut aus, oder Sie erstellen Ihr VS-Projekt neu.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class LocalizedEnums {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal LocalizedEnums() {
        }
        
        /// <summary>
        ///   Gibt die zwischengespeicherte ResourceManager-Instanz zurück, die von dieser Klasse verwendet wird.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("BR.Properties.LocalizedEnums", typeof(LocalizedEnums).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Überschreibt die CurrentUICulture-Eigenschaft des aktuellen Threads für alle
        ///   Ressourcenzuordnungen mithilfe dieser stark typisierten Ressourcenklasse.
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
        ///   Sucht eine lokalisierte Zeichenfolge, die Script-Änderungen ersetzen ähnelt.
        /// </summary>
        public static string AdvancedSearch_SearchStepInOpensScript {
            get {
                return ResourceManager.GetString("AdvancedSearch_SearchStepInOpensScript", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Projektdateien durchsuchen ähnelt.
        /// </summary>
        public static string AdvancedSearch_SearchStepInProject {
            get {
                return ResourceManager.GetString("AdvancedSearch_SearchStepInProject", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Skript-Dateien durchsuchen ähnelt.
        /// </summary>
        public static string AdvancedSearch_SearchStepInScript {
            get {
                return ResourceManager.GetString("AdvancedSearch_SearchStepInScript", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Enthält ähnelt.
        /// </summary>
        public static string CaseOperator_Contains_ScreenName {
            get {
                return ResourceManager.GetString("CaseOperator_Contains_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Block Auflistung enthält ähnelt.
        /// </summary>
        public static string CaseOperator_ContainsIn_ScreenName {
            get {
                return ResourceManager.GetString("CaseOperator_ContainsIn_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Gleich ähnelt.
        /// </summary>
        public static string CaseOperator_Equal_ScreenName {
            get {
                return ResourceManager.GetString("CaseOperator_Equal_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Mehr als ähnelt.
        /// </summary>
        public static string CaseOperator_Greater_ScreenName {
            get {
                return ResourceManager.GetString("CaseOperator_Greater_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Mehr als oder gleich ähnelt.
        /// </summary>
        public static string CaseOperator_GreaterOrEqual_ScreenName {
            get {
                return ResourceManager.GetString("CaseOperator_GreaterOrEqual_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Weniger als ähnelt.
        /// </summary>
        public static string CaseOperator_Less_ScreenName {
            get {
                return ResourceManager.GetString("CaseOperator_Less_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Weniger als oder gleich ähnelt.
        /// </summary>
        public static string CaseOperator_LessOrEqual_ScreenName {
            get {
                return ResourceManager.GetString("CaseOperator_LessOrEqual_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Nach Projekt ähnelt.
        /// </summary>
        public static string AutoCloseMode_AfterProject {
            get {
                return ResourceManager.GetString("AutoCloseMode_AfterProject", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Nach Skript ähnelt.
        /// </summary>
        public static string AutoCloseMode_AfterScript {
            get {
                return ResourceManager.GetString("AutoCloseMode_AfterScript", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Nie ähnelt.
        /// </summary>
        public static string AutoCloseMode_None {
            get {
                return ResourceManager.GetString("AutoCloseMode_None", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Enthält nicht ähnelt.
        /// </summary>
        public static string CaseOperator_NotContains_ScreenName {
            get {
                return ResourceManager.GetString("CaseOperator_NotContains_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Block Auflistung enthält nicht ähnelt.
        /// </summary>
        public static string CaseOperator_NotContainsIn_ScreenName {
            get {
                return ResourceManager.GetString("CaseOperator_NotContainsIn_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Nicht gleich ähnelt.
        /// </summary>
        public static string CaseOperator_NotEqual_ScreenName {
            get {
                return ResourceManager.GetString("CaseOperator_NotEqual_ScreenName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die BR-Projekt Einstellungen ähnelt.
        /// </summary>
        public static string ExceptionHandlingMode_Default {
            get {
                return ResourceManager.GetString("ExceptionHandlingMode_Default", resourceCulture);
            }
        }

        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Mindestens einmal überspringen verwenden ähnelt.
        /// </summary>
        public static string ExceptionHandlingMode_Retry {
            get {
                return ResourceManager.GetString("ExceptionHandlingMode_Retry", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Nicht ausgeben ähnelt.
        /// </summary>
        public static string ExceptionHandlingMode_Skip {
            get {
                return ResourceManager.GetString("ExceptionHandlingMode_Skip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Auf Skriptfehler im Debugmodus ähnelt.
        /// </summary>
        public static string PauseOnScriptExceptionHandlingMode_Any {
            get {
                return ResourceManager.GetString("PauseOnScriptExceptionHandlingMode_Any", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Auf behandelte Skriptfehler im Debugmodus ähnelt.
        /// </summary>
        public static string PauseOnScriptExceptionHandlingMode_HandledOnly {
            get {
                return ResourceManager.GetString("PauseOnScriptExceptionHandlingMode_HandledOnly", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Auf unbehandelte Skriptfehler im Debugmodus ähnelt.
        /// </summary>
        public static string PauseOnScriptExceptionHandlingMode_UnhandledOnly {
            get {
                return ResourceManager.GetString("PauseOnScriptExceptionHandlingMode_UnhandledOnly", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Immer ähnelt.
        /// </summary>
        public static string PauseOnScriptExceptionMode_Always {
            get {
                return ResourceManager.GetString("PauseOnScriptExceptionMode_Always", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Deaktiviert ähnelt.
        /// </summary>
        public static string PauseOnScriptExceptionMode_Off {
            get {
                return ResourceManager.GetString("PauseOnScriptExceptionMode_Off", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Nur im Debugmodus ähnelt.
        /// </summary>
        public static string PauseOnScriptExceptionMode_OnlyDebug {
            get {
                return ResourceManager.GetString("PauseOnScriptExceptionMode_OnlyDebug", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Business Exception ähnelt.
        /// </summary>
        public static string QueueItemErrorType_Business {
            get {
                return ResourceManager.GetString("QueueItemErrorType_Business", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Technical Exception ähnelt.
        /// </summary>
        public static string QueueItemErrorType_Technical {
            get {
                return ResourceManager.GetString("QueueItemErrorType_Technical", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die None Filter ähnelt.
        /// </summary>
        public static string QueueItemErrorTypeForGet_No {
            get {
                return ResourceManager.GetString("QueueItemErrorTypeForGet_No", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die High ähnelt.
        /// </summary>
        public static string QueueItemPriority_High {
            get {
                return ResourceManager.GetString("QueueItemPriority_High", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Low ähnelt.
        /// </summary>
        public static string QueueItemPriority_Low {
            get {
                return ResourceManager.GetString("QueueItemPriority_Low", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Middle ähnelt.
        /// </summary>
        public static string QueueItemPriority_Middle {
            get {
                return ResourceManager.GetString("QueueItemPriority_Middle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die None Filter ähnelt.
        /// </summary>
        public static string QueueItemPriorityForGet_No {
            get {
                return ResourceManager.GetString("QueueItemPriorityForGet_No", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die AddedToQueue ähnelt.
        /// </summary>
        public static string StartTaskStatus_AddedToQueue {
            get {
                return ResourceManager.GetString("StartTaskStatus_AddedToQueue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die InvalidParameters ähnelt.
        /// </summary>
        public static string StartTaskStatus_InvalidParameters {
            get {
                return ResourceManager.GetString("StartTaskStatus_InvalidParameters", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die MaintenanceModeActivated ähnelt.
        /// </summary>
        public static string StartTaskStatus_MaintenanceModeActivated {
            get {
                return ResourceManager.GetString("StartTaskStatus_MaintenanceModeActivated", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die NotAddedToQueueByTaskQueueLimit ähnelt.
        /// </summary>
        public static string StartTaskStatus_NotAddedToQueueByTaskQueueLimit {
            get {
                return ResourceManager.GetString("StartTaskStatus_NotAddedToQueueByTaskQueueLimit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die NotTunningAgentIsBusy ähnelt.
        /// </summary>
        public static string StartTaskStatus_NotRunningAgentIsBusy {
            get {
                return ResourceManager.GetString("StartTaskStatus_NotRunningAgentIsBusy", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die NotRunningAgentIsDisconnected ähnelt.
        /// </summary>
        public static string StartTaskStatus_NotRunningAgentIsDisconnected {
            get {
                return ResourceManager.GetString("StartTaskStatus_NotRunningAgentIsDisconnected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die NotRunningAlreadyInProgress ähnelt.
        /// </summary>
        public static string StartTaskStatus_NotRunningAlreadyInProgress {
            get {
                return ResourceManager.GetString("StartTaskStatus_NotRunningAlreadyInProgress", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die NotRunningInvalidLicense ähnelt.
        /// </summary>
        public static string StartTaskStatus_NotRunningInvalidLicense {
            get {
                return ResourceManager.GetString("StartTaskStatus_NotRunningInvalidLicense", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die SoftStopIsInProcess ähnelt.
        /// </summary>
        public static string StartTaskStatus_SoftStopIsInProcess {
            get {
                return ResourceManager.GetString("StartTaskStatus_SoftStopIsInProcess", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Success ähnelt.
        /// </summary>
        public static string StartTaskStatus_Success {
            get {
                return ResourceManager.GetString("StartTaskStatus_Success", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Project ähnelt.
        /// </summary>
        public static string TemplateType_Project {
            get {
                return ResourceManager.GetString("TemplateType_Project", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Script ähnelt.
        /// </summary>
        public static string TemplateType_Script {
            get {
                return ResourceManager.GetString("TemplateType_Script", resourceCulture);
            }
        }
    }
}
