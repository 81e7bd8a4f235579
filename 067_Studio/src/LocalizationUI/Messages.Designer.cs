namespace Studio.LocalizationUI {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Messages {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Messages() {
        }
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Studio.LocalizationUI.Messages", typeof(Messages).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        internal static string Exception_EmptyCatalog {
            get {
                return ResourceManager.GetString("Exception_EmptyCatalog", resourceCulture);
            }
        }
        internal static string Exception_FileIsUsedByAnotherProcess {
            get {
                return ResourceManager.GetString("Exception_FileIsUsedByAnotherProcess", resourceCulture);
            }
        }
        internal static string Information_NativeMessagingHost_LowVersion_Message {
            get {
                return ResourceManager.GetString("Information_NativeMessagingHost_LowVersion_Message", resourceCulture);
            }
        }
        internal static string Message_Attention {
            get {
                return ResourceManager.GetString("Message_Attention", resourceCulture);
            }
        }
        internal static string Message_DemoContinue {
            get {
                return ResourceManager.GetString("Message_DemoContinue", resourceCulture);
            }
        }
        internal static string MessageBox_AboutWindow_DeleteLicense_Caption {
            get {
                return ResourceManager.GetString("MessageBox_AboutWindow_DeleteLicense_Caption", resourceCulture);
            }
        }
        internal static string MessageBox_AboutWindow_DeleteLicense_Message {
            get {
                return ResourceManager.GetString("MessageBox_AboutWindow_DeleteLicense_Message", resourceCulture);
            }
        }
        internal static string MessageBox_AboutWindow_DeleteLicenseError_Caption {
            get {
                return ResourceManager.GetString("MessageBox_AboutWindow_DeleteLicenseError_Caption", resourceCulture);
            }
        }
        internal static string MessageBox_AboutWindow_DeleteLicenseError_Error {
            get {
                return ResourceManager.GetString("MessageBox_AboutWindow_DeleteLicenseError_Error", resourceCulture);
            }
        }
        internal static string MessageBox_AboutWindow_DeleteLicenseSuccess_Caption {
            get {
                return ResourceManager.GetString("MessageBox_AboutWindow_DeleteLicenseSuccess_Caption", resourceCulture);
            }
        }
        internal static string MessageBox_AboutWindow_DeleteLicenseSuccess_Message {
            get {
                return ResourceManager.GetString("MessageBox_AboutWindow_DeleteLicenseSuccess_Message", resourceCulture);
            }
        }
        internal static string MessageBox_ChooseElementException_ErrorText {
            get {
                return ResourceManager.GetString("MessageBox_ChooseElementException_ErrorText", resourceCulture);
            }
        }
        internal static string MessageBox_ChooseElementException_Title {
            get {
                return ResourceManager.GetString("MessageBox_ChooseElementException_Title", resourceCulture);
            }
        }
        internal static string MessageBox_ConfirmLayoutReset {
            get {
                return ResourceManager.GetString("MessageBox_ConfirmLayoutReset", resourceCulture);
            }
        }
        internal static string MessageBox_ContextPanel_CopyColumnOutOfRangeFormat {
            get {
                return ResourceManager.GetString("MessageBox_ContextPanel_CopyColumnOutOfRangeFormat", resourceCulture);
            }
        }
        internal static string MessageBox_CreateFileError_Caption {
            get {
                return ResourceManager.GetString("MessageBox_CreateFileError_Caption", resourceCulture);
            }
        }
        internal static string MessageBox_CreateFileError_IO_Format {
            get {
                return ResourceManager.GetString("MessageBox_CreateFileError_IO_Format", resourceCulture);
            }
        }
        internal static string MessageBox_CreateFileError_Unauthorized {
            get {
                return ResourceManager.GetString("MessageBox_CreateFileError_Unauthorized", resourceCulture);
            }
        }
        internal static string MessageBox_DirectoryExistsFormat {
            get {
                return ResourceManager.GetString("MessageBox_DirectoryExistsFormat", resourceCulture);
            }
        }
        internal static string MessageBox_DocumentClosing {
            get {
                return ResourceManager.GetString("MessageBox_DocumentClosing", resourceCulture);
            }
        }
        internal static string MessageBox_DragAndDropError_Format {
            get {
                return ResourceManager.GetString("MessageBox_DragAndDropError_Format", resourceCulture);
            }
        }
        internal static string MessageBox_EditorClosing {
            get {
                return ResourceManager.GetString("MessageBox_EditorClosing", resourceCulture);
            }
        }
        internal static string MessageBox_EditorClosing_CantSave {
            get {
                return ResourceManager.GetString("MessageBox_EditorClosing_CantSave", resourceCulture);
            }
        }
        internal static string MessageBox_EditorClosingTitle {
            get {
                return ResourceManager.GetString("MessageBox_EditorClosingTitle", resourceCulture);
            }
        }
        internal static string MessageBox_Error_Title {
            get {
                return ResourceManager.GetString("MessageBox_Error_Title", resourceCulture);
            }
        }
        internal static string MessageBox_FileIsNotReadable {
            get {
                return ResourceManager.GetString("MessageBox_FileIsNotReadable", resourceCulture);
            }
        }
        internal static string MessageBox_FileIsNotReadable_Caption {
            get {
                return ResourceManager.GetString("MessageBox_FileIsNotReadable_Caption", resourceCulture);
            }
        }
        internal static string MessageBox_FileIsNotWritable {
            get {
                return ResourceManager.GetString("MessageBox_FileIsNotWritable", resourceCulture);
            }
        }
        internal static string MessageBox_FileIsNotWritable_Caption {
            get {
                return ResourceManager.GetString("MessageBox_FileIsNotWritable_Caption", resourceCulture);
            }
        }
        internal static string MessageBox_FileSaveError_Caption {
            get {
                return ResourceManager.GetString("MessageBox_FileSaveError_Caption", resourceCulture);
            }
        }
        internal static string MessageBox_FileSaveError_MessageFormat {
            get {
                return ResourceManager.GetString("MessageBox_FileSaveError_MessageFormat", resourceCulture);
            }
        }
        internal static string MessageBox_LayoutFileCorrupted_Caption {
            get {
                return ResourceManager.GetString("MessageBox_LayoutFileCorrupted_Caption", resourceCulture);
            }
        }
        internal static string MessageBox_LayoutFileCorrupted_Message {
            get {
                return ResourceManager.GetString("MessageBox_LayoutFileCorrupted_Message", resourceCulture);
            }
        }
        internal static string MessageBox_MainWindowClosing {
            get {
                return ResourceManager.GetString("MessageBox_MainWindowClosing", resourceCulture);
            }
        }
        internal static string MessageBox_MasterConnection_Connected {
            get {
                return ResourceManager.GetString("MessageBox_MasterConnection_Connected", resourceCulture);
            }
        }
        internal static string MessageBox_MasterConnection_DecryptError {
            get {
                return ResourceManager.GetString("MessageBox_MasterConnection_DecryptError", resourceCulture);
            }
        }
        internal static string MessageBox_MasterConnection_Disconnected {
            get {
                return ResourceManager.GetString("MessageBox_MasterConnection_Disconnected", resourceCulture);
            }
        }
        internal static string MessageBox_MasterConnection_ReadError {
            get {
                return ResourceManager.GetString("MessageBox_MasterConnection_ReadError", resourceCulture);
            }
        }
        internal static string MessageBox_MasterConnection_Title {
            get {
                return ResourceManager.GetString("MessageBox_MasterConnection_Title", resourceCulture);
            }
        }
        internal static string MessageBox_MasterGetProjectInfo_ErrorMessageFormat {
            get {
                return ResourceManager.GetString("MessageBox_MasterGetProjectInfo_ErrorMessageFormat", resourceCulture);
            }
        }
        internal static string MessageBox_MasterUpload_ErrorMessageFormat {
            get {
                return ResourceManager.GetString("MessageBox_MasterUpload_ErrorMessageFormat", resourceCulture);
            }
        }
        internal static string MessageBox_MasterUpload_ErrorTitle {
            get {
                return ResourceManager.GetString("MessageBox_MasterUpload_ErrorTitle", resourceCulture);
            }
        }
        internal static string MessageBox_MasterUpload_SuccessMessage {
            get {
                return ResourceManager.GetString("MessageBox_MasterUpload_SuccessMessage", resourceCulture);
            }
        }
        internal static string MessageBox_MLWizard_CouldNotReadCsv {
            get {
                return ResourceManager.GetString("MessageBox_MLWizard_CouldNotReadCsv", resourceCulture);
            }
        }
        internal static string MessageBox_NewProjectWindow_ProjectExists {
            get {
                return ResourceManager.GetString("MessageBox_NewProjectWindow_ProjectExists", resourceCulture);
            }
        }
        internal static string MessageBox_NewScriptWindow_CreateScript_ScriptExists {
            get {
                return ResourceManager.GetString("MessageBox_NewScriptWindow_CreateScript_ScriptExists", resourceCulture);
            }
        }
        internal static string MessageBox_NewTemplateWindow_CreateTempate_TemplateExists {
            get {
                return ResourceManager.GetString("MessageBox_NewTemplateWindow_CreateTempate_TemplateExists", resourceCulture);
            }
        }
        internal static string MessageBox_NoCompetitiveLicense_UseDemo {
            get {
                return ResourceManager.GetString("MessageBox_NoCompetitiveLicense_UseDemo", resourceCulture);
            }
        }
        internal static string MessageBox_NoCompetitiveLicense_UseLocal {
            get {
                return ResourceManager.GetString("MessageBox_NoCompetitiveLicense_UseLocal", resourceCulture);
            }
        }
        internal static string MessageBox_OpenScriptFileException_ErrorText {
            get {
                return ResourceManager.GetString("MessageBox_OpenScriptFileException_ErrorText", resourceCulture);
            }
        }
        internal static string MessageBox_OpenScriptFileException_Title {
            get {
                return ResourceManager.GetString("MessageBox_OpenScriptFileException_Title", resourceCulture);
            }
        }
        internal static string MessageBox_ProjectScreen_ScriptDocumentHelper_DeleteTempFile_Caption {
            get {
                return ResourceManager.GetString("MessageBox_ProjectScreen_ScriptDocumentHelper_DeleteTempFile_Caption", resourceCulture);
            }
        }
        internal static string MessageBox_ProjectScreen_ScriptDocumentHelper_Save_Caption {
            get {
                return ResourceManager.GetString("MessageBox_ProjectScreen_ScriptDocumentHelper_Save_Caption", resourceCulture);
            }
        }
        internal static string MessageBox_ProjectScreen_ScriptDocumentHelper_Save_Message {
            get {
                return ResourceManager.GetString("MessageBox_ProjectScreen_ScriptDocumentHelper_Save_Message", resourceCulture);
            }
        }
        internal static string MessageBox_ProjectTree_ChangeFileInDependencies_Message {
            get {
                return ResourceManager.GetString("MessageBox_ProjectTree_ChangeFileInDependencies_Message", resourceCulture);
            }
        }
        internal static string MessageBox_ProjectTree_FilesNotInDirectory_Message {
            get {
                return ResourceManager.GetString("MessageBox_ProjectTree_FilesNotInDirectory_Message", resourceCulture);
            }
        }
        internal static string MessageBox_ProjectTree_FilesNotInDirectory_Title {
            get {
                return ResourceManager.GetString("MessageBox_ProjectTree_FilesNotInDirectory_Title", resourceCulture);
            }
        }
        internal static string MessageBox_ProjectTreeControl_OpenNonExistFileFormat {
            get {
                return ResourceManager.GetString("MessageBox_ProjectTreeControl_OpenNonExistFileFormat", resourceCulture);
            }
        }
        internal static string MessageBox_PropertyEditor_CodeEditorMode_Attension {
            get {
                return ResourceManager.GetString("MessageBox_PropertyEditor_CodeEditorMode_Attension", resourceCulture);
            }
        }
        internal static string MessageBox_PropertyEditor_CodeEditorMode_Code {
            get {
                return ResourceManager.GetString("MessageBox_PropertyEditor_CodeEditorMode_Code", resourceCulture);
            }
        }
        internal static string MessageBox_PropertyEditor_CodeEditorMode_Expression {
            get {
                return ResourceManager.GetString("MessageBox_PropertyEditor_CodeEditorMode_Expression", resourceCulture);
            }
        }
        internal static string MessageBox_RepairElementException_ErrorText {
            get {
                return ResourceManager.GetString("MessageBox_RepairElementException_ErrorText", resourceCulture);
            }
        }
        internal static string MessageBox_RepairElementException_Title {
            get {
                return ResourceManager.GetString("MessageBox_RepairElementException_Title", resourceCulture);
            }
        }
        internal static string MessageBox_RuntimerException_BodyStart {
            get {
                return ResourceManager.GetString("MessageBox_RuntimerException_BodyStart", resourceCulture);
            }
        }
        internal static string MessageBox_RuntimerException_Title {
            get {
                return ResourceManager.GetString("MessageBox_RuntimerException_Title", resourceCulture);
            }
        }
        internal static string MessageBox_SaveChanges_Project {
            get {
                return ResourceManager.GetString("MessageBox_SaveChanges_Project", resourceCulture);
            }
        }
        internal static string MessageBox_SaveChanges_ScriptAndProject {
            get {
                return ResourceManager.GetString("MessageBox_SaveChanges_ScriptAndProject", resourceCulture);
            }
        }
        internal static string MessageBox_ScrapingDataMaster_ProviderNotFoundFormat {
            get {
                return ResourceManager.GetString("MessageBox_ScrapingDataMaster_ProviderNotFoundFormat", resourceCulture);
            }
        }
        internal static string MessageBox_ScrapingMaster_ElementsComparingError_Caption {
            get {
                return ResourceManager.GetString("MessageBox_ScrapingMaster_ElementsComparingError_Caption", resourceCulture);
            }
        }
        internal static string MessageBox_ScrapingMaster_ElementsComparingError_Message {
            get {
                return ResourceManager.GetString("MessageBox_ScrapingMaster_ElementsComparingError_Message", resourceCulture);
            }
        }
        internal static string MessageBox_ScrapingMaster_FirstElementXPathParsing_Caption {
            get {
                return ResourceManager.GetString("MessageBox_ScrapingMaster_FirstElementXPathParsing_Caption", resourceCulture);
            }
        }
        internal static string MessageBox_ScrapingMaster_FirstElementXPathParsing_Message {
            get {
                return ResourceManager.GetString("MessageBox_ScrapingMaster_FirstElementXPathParsing_Message", resourceCulture);
            }
        }
        internal static string MessageBox_ScrapingMaster_NewScrapper_Error {
            get {
                return ResourceManager.GetString("MessageBox_ScrapingMaster_NewScrapper_Error", resourceCulture);
            }
        }
        internal static string MessageBox_SettingsScreen_ChromiumExtension_Done {
            get {
                return ResourceManager.GetString("MessageBox_SettingsScreen_ChromiumExtension_Done", resourceCulture);
            }
        }
        internal static string MessageBox_SettingsScreen_ChromiumExtension_Error {
            get {
                return ResourceManager.GetString("MessageBox_SettingsScreen_ChromiumExtension_Error", resourceCulture);
            }
        }
        internal static string MessageBox_SettingsScreen_ChromiumExtensions_Warning {
            get {
                return ResourceManager.GetString("MessageBox_SettingsScreen_ChromiumExtensions_Warning", resourceCulture);
            }
        }
        internal static string MessageBox_SettingsScreen_CitrixPlugIn_AlreadyInstalled {
            get {
                return ResourceManager.GetString("MessageBox_SettingsScreen_CitrixPlugIn_AlreadyInstalled", resourceCulture);
            }
        }
        internal static string MessageBox_SettingsScreen_CitrixPlugIn_Caption {
            get {
                return ResourceManager.GetString("MessageBox_SettingsScreen_CitrixPlugIn_Caption", resourceCulture);
            }
        }
        internal static string MessageBox_SettingsScreen_CitrixPlugIn_DirectoryNotFoundFormat {
            get {
                return ResourceManager.GetString("MessageBox_SettingsScreen_CitrixPlugIn_DirectoryNotFoundFormat", resourceCulture);
            }
        }
        internal static string MessageBox_SettingsScreen_CitrixPlugIn_ErrorFormat {
            get {
                return ResourceManager.GetString("MessageBox_SettingsScreen_CitrixPlugIn_ErrorFormat", resourceCulture);
            }
        }
        internal static string MessageBox_SettingsScreen_CitrixPlugIn_FileNotFoundFormat {
            get {
                return ResourceManager.GetString("MessageBox_SettingsScreen_CitrixPlugIn_FileNotFoundFormat", resourceCulture);
            }
        }
        internal static string MessageBox_SettingsScreen_CitrixPlugIn_InstallationComplete {
            get {
                return ResourceManager.GetString("MessageBox_SettingsScreen_CitrixPlugIn_InstallationComplete", resourceCulture);
            }
        }
        internal static string MessageBox_SettingsScreen_CitrixPlugIn_NeedsAdminPrivileges {
            get {
                return ResourceManager.GetString("MessageBox_SettingsScreen_CitrixPlugIn_NeedsAdminPrivileges", resourceCulture);
            }
        }
        internal static string MessageBox_SettingsScreen_CitrixPlugIn_RegistryKeyNotFoundFormat {
            get {
                return ResourceManager.GetString("MessageBox_SettingsScreen_CitrixPlugIn_RegistryKeyNotFoundFormat", resourceCulture);
            }
        }
        internal static string MessageBox_SettingsScreen_JavaExtension_Done {
            get {
                return ResourceManager.GetString("MessageBox_SettingsScreen_JavaExtension_Done", resourceCulture);
            }
        }
        internal static string MessageBox_SettingsScreen_JavaExtension_Error_Caption {
            get {
                return ResourceManager.GetString("MessageBox_SettingsScreen_JavaExtension_Error_Caption", resourceCulture);
            }
        }
        internal static string MessageBox_SettingsScreen_JavaExtension_JabSwitchNotFound {
            get {
                return ResourceManager.GetString("MessageBox_SettingsScreen_JavaExtension_JabSwitchNotFound", resourceCulture);
            }
        }
        internal static string MessageBox_SettingsScreen_JavaExtension_JabSwitchProcessError_Format {
            get {
                return ResourceManager.GetString("MessageBox_SettingsScreen_JavaExtension_JabSwitchProcessError_Format", resourceCulture);
            }
        }
        internal static string MessageBox_SettingsScreen_JavaExtension_JavaNotFound {
            get {
                return ResourceManager.GetString("MessageBox_SettingsScreen_JavaExtension_JavaNotFound", resourceCulture);
            }
        }
        internal static string MessageBox_SettingsScreen_LanguageChanged {
            get {
                return ResourceManager.GetString("MessageBox_SettingsScreen_LanguageChanged", resourceCulture);
            }
        }
        internal static string MessageBox_SettingsScreen_RDPPlugIn_AccessDeniedException_ErrorText {
            get {
                return ResourceManager.GetString("MessageBox_SettingsScreen_RDPPlugIn_AccessDeniedException_ErrorText", resourceCulture);
            }
        }
        internal static string MessageBox_SettingsScreen_RDPPlugIn_DefaultException_ErrorText {
            get {
                return ResourceManager.GetString("MessageBox_SettingsScreen_RDPPlugIn_DefaultException_ErrorText", resourceCulture);
            }
        }
        internal static string MessageBox_SettingsScreen_RDPPlugIn_Done {
            get {
                return ResourceManager.GetString("MessageBox_SettingsScreen_RDPPlugIn_Done", resourceCulture);
            }
        }
        internal static string MessageBox_SettingsScreen_RDPPlugIn_Error_Caption {
            get {
                return ResourceManager.GetString("MessageBox_SettingsScreen_RDPPlugIn_Error_Caption", resourceCulture);
            }
        }
        internal static string MessageBox_SettingsScreen_RDPPlugIn_Error_Message {
            get {
                return ResourceManager.GetString("MessageBox_SettingsScreen_RDPPlugIn_Error_Message", resourceCulture);
            }
        }
        internal static string MessageBox_SettingsScreen_RDPPlugIn_FileNotFoundException_ErrorText {
            get {
                return ResourceManager.GetString("MessageBox_SettingsScreen_RDPPlugIn_FileNotFoundException_ErrorText", resourceCulture);
            }
        }
        internal static string MessageBox_StudioFatalError_Message_End {
            get {
                return ResourceManager.GetString("MessageBox_StudioFatalError_Message_End", resourceCulture);
            }
        }
        internal static string MessageBox_StudioFatalError_Message_Start {
            get {
                return ResourceManager.GetString("MessageBox_StudioFatalError_Message_Start", resourceCulture);
            }
        }
        internal static string MessageBox_TempFilesExists {
            get {
                return ResourceManager.GetString("MessageBox_TempFilesExists", resourceCulture);
            }
        }
        internal static string MessageBox_XPathEditor_AttributesErrors {
            get {
                return ResourceManager.GetString("MessageBox_XPathEditor_AttributesErrors", resourceCulture);
            }
        }
        internal static string MessageBox_XPathEditor_ChangeMode_Caption {
            get {
                return ResourceManager.GetString("MessageBox_XPathEditor_ChangeMode_Caption", resourceCulture);
            }
        }
        internal static string MessageBox_XPathEditor_ChangeMode_Message {
            get {
                return ResourceManager.GetString("MessageBox_XPathEditor_ChangeMode_Message", resourceCulture);
            }
        }
        internal static string MessageBox_XPathEditor_ChangeModeException_ErrorText {
            get {
                return ResourceManager.GetString("MessageBox_XPathEditor_ChangeModeException_ErrorText", resourceCulture);
            }
        }
        internal static string MessageBox_XPathEditor_ChangeModeException_Title {
            get {
                return ResourceManager.GetString("MessageBox_XPathEditor_ChangeModeException_Title", resourceCulture);
            }
        }
        internal static string MessageBox_XPathEditor_CheckElementsException_ErrorText {
            get {
                return ResourceManager.GetString("MessageBox_XPathEditor_CheckElementsException_ErrorText", resourceCulture);
            }
        }
        internal static string MessageBox_XPathEditor_CheckElementsException_Title {
            get {
                return ResourceManager.GetString("MessageBox_XPathEditor_CheckElementsException_Title", resourceCulture);
            }
        }
        internal static string MessageBox_XPathEditor_CheckElementsHasWarnings_WarningText {
            get {
                return ResourceManager.GetString("MessageBox_XPathEditor_CheckElementsHasWarnings_WarningText", resourceCulture);
            }
        }
        internal static string MessageBox_XPathEditor_CheckElementsWarning_WarningText {
            get {
                return ResourceManager.GetString("MessageBox_XPathEditor_CheckElementsWarning_WarningText", resourceCulture);
            }
        }
        internal static string MessageBox_XPathEditor_XPathFormatError_Caption {
            get {
                return ResourceManager.GetString("MessageBox_XPathEditor_XPathFormatError_Caption", resourceCulture);
            }
        }
        internal static string MessageBox_XPathEditor_XPathFormatError_Message {
            get {
                return ResourceManager.GetString("MessageBox_XPathEditor_XPathFormatError_Message", resourceCulture);
            }
        }
        internal static string StudioNotification_ClipboardError {
            get {
                return ResourceManager.GetString("StudioNotification_ClipboardError", resourceCulture);
            }
        }
        internal static string UserTemplate_Error_FilesNotFound {
            get {
                return ResourceManager.GetString("UserTemplate_Error_FilesNotFound", resourceCulture);
            }
        }
    }
}
