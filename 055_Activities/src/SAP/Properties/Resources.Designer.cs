namespace Activities.SAP.Properties {
    /// <summary>
    ///   Класс ресурсов со строгой типизацией для поиска локализованных строк и т.д.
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
        ///   Возвращает кэшированный экземпляр ResourceManager, используемый этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Activities.SAP.Properties.Resources", typeof(Resources).Assembly);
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
        
        internal static string ClicklToolbarContextMenu_ContextMenuName_Description {
            get {
                return ResourceManager.GetString("ClicklToolbarContextMenu_ContextMenuName_Description", resourceCulture);
            }
        }
        
        internal static string ClicklToolbarContextMenu_ContextMenuName_ScreenName {
            get {
                return ResourceManager.GetString("ClicklToolbarContextMenu_ContextMenuName_ScreenName", resourceCulture);
            }
        }
        
        internal static string ClicklToolbarContextMenu_Description {
            get {
                return ResourceManager.GetString("ClicklToolbarContextMenu_Description", resourceCulture);
            }
        }
        
        internal static string ClicklToolbarContextMenu_ErrorNotGridView {
            get {
                return ResourceManager.GetString("ClicklToolbarContextMenu_ErrorNotGridView", resourceCulture);
            }
        }
        
        internal static string ClicklToolbarContextMenu_ErrorTextOrIndex {
            get {
                return ResourceManager.GetString("ClicklToolbarContextMenu_ErrorTextOrIndex", resourceCulture);
            }
        }
        
        internal static string ClicklToolbarContextMenu_Representation_Option0 {
            get {
                return ResourceManager.GetString("ClicklToolbarContextMenu_Representation_Option0", resourceCulture);
            }
        }
        
        internal static string ClicklToolbarContextMenu_Representation_Option1 {
            get {
                return ResourceManager.GetString("ClicklToolbarContextMenu_Representation_Option1", resourceCulture);
            }
        }
        
        internal static string ClicklToolbarContextMenu_ScreenName {
            get {
                return ResourceManager.GetString("ClicklToolbarContextMenu_ScreenName", resourceCulture);
            }
        }
        
        internal static string ClickToolBarButton_Description {
            get {
                return ResourceManager.GetString("ClickToolBarButton_Description", resourceCulture);
            }
        }
        
        internal static string ClickToolBarButton_Error_DoesNotSupportedWorkWithToolbar {
            get {
                return ResourceManager.GetString("ClickToolBarButton_Error_DoesNotSupportedWorkWithToolbar", resourceCulture);
            }
        }
        
        internal static string ClickToolBarButton_ErrorElementNull {
            get {
                return ResourceManager.GetString("ClickToolBarButton_ErrorElementNull", resourceCulture);
            }
        }
        
        internal static string ClickToolBarButton_ErrorNotGridView {
            get {
                return ResourceManager.GetString("ClickToolBarButton_ErrorNotGridView", resourceCulture);
            }
        }
        
        internal static string ClickToolBarButton_ErrorTextOrIndex {
            get {
                return ResourceManager.GetString("ClickToolBarButton_ErrorTextOrIndex", resourceCulture);
            }
        }
        
        internal static string ClickToolBarButton_ErrorXpathNull {
            get {
                return ResourceManager.GetString("ClickToolBarButton_ErrorXpathNull", resourceCulture);
            }
        }
        
        internal static string ClickToolBarButton_Index_Description {
            get {
                return ResourceManager.GetString("ClickToolBarButton_Index_Description", resourceCulture);
            }
        }
        
        internal static string ClickToolBarButton_Index_ScreenName {
            get {
                return ResourceManager.GetString("ClickToolBarButton_Index_ScreenName", resourceCulture);
            }
        }
        
        internal static string ClickToolBarButton_Representation_Option0 {
            get {
                return ResourceManager.GetString("ClickToolBarButton_Representation_Option0", resourceCulture);
            }
        }
        
        internal static string ClickToolBarButton_Representation_Option1 {
            get {
                return ResourceManager.GetString("ClickToolBarButton_Representation_Option1", resourceCulture);
            }
        }
        
        internal static string ClickToolBarButton_ScreenName {
            get {
                return ResourceManager.GetString("ClickToolBarButton_ScreenName", resourceCulture);
            }
        }
        
        internal static string ClickToolBarButton_Text_Description {
            get {
                return ResourceManager.GetString("ClickToolBarButton_Text_Description", resourceCulture);
            }
        }
        
        internal static string ClickToolBarButton_Text_ScreenName {
            get {
                return ResourceManager.GetString("ClickToolBarButton_Text_ScreenName", resourceCulture);
            }
        }
        
        internal static string Exception_ComboBoxEntryNotFound_Format {
            get {
                return ResourceManager.GetString("Exception_ComboBoxEntryNotFound_Format", resourceCulture);
            }
        }
        
        internal static string Exception_ElementIsNotComboBox {
            get {
                return ResourceManager.GetString("Exception_ElementIsNotComboBox", resourceCulture);
            }
        }
        
        internal static string Exception_ElementIsNotTable {
            get {
                return ResourceManager.GetString("Exception_ElementIsNotTable", resourceCulture);
            }
        }
        
        internal static string Exception_GuiGridToGuiTableControl {
            get {
                return ResourceManager.GetString("Exception_GuiGridToGuiTableControl", resourceCulture);
            }
        }
        
        internal static string Exception_GuiVComponentToGuiGrid {
            get {
                return ResourceManager.GetString("Exception_GuiVComponentToGuiGrid", resourceCulture);
            }
        }
        
        internal static string Exception_Row_IndexOutRange {
            get {
                return ResourceManager.GetString("Exception_Row_IndexOutRange", resourceCulture);
            }
        }
        
        internal static string Exception_SapGuiApplicationIsNotInstalled {
            get {
                return ResourceManager.GetString("Exception_SapGuiApplicationIsNotInstalled", resourceCulture);
            }
        }
        
        internal static string Exception_SapGuiApplicationIsNotRunning {
            get {
                return ResourceManager.GetString("Exception_SapGuiApplicationIsNotRunning", resourceCulture);
            }
        }
        
        internal static string Exception_SapGuiConnectionIsNotOpen {
            get {
                return ResourceManager.GetString("Exception_SapGuiConnectionIsNotOpen", resourceCulture);
            }
        }
        
        internal static string Exception_SapGuiSessionIsNotFound {
            get {
                return ResourceManager.GetString("Exception_SapGuiSessionIsNotFound", resourceCulture);
            }
        }
        
        internal static string Exception_WaitForElementTimeout {
            get {
                return ResourceManager.GetString("Exception_WaitForElementTimeout", resourceCulture);
            }
        }
        
        internal static string GetStatusBarInfo_Description {
            get {
                return ResourceManager.GetString("GetStatusBarInfo_Description", resourceCulture);
            }
        }
        
        internal static string GetStatusBarInfo_Element_Description {
            get {
                return ResourceManager.GetString("GetStatusBarInfo_Element_Description", resourceCulture);
            }
        }
        
        internal static string GetStatusBarInfo_Element_ScreenName {
            get {
                return ResourceManager.GetString("GetStatusBarInfo_Element_ScreenName", resourceCulture);
            }
        }
        
        internal static string GetStatusBarInfo_Error_NotSapGuiStatusBarElement {
            get {
                return ResourceManager.GetString("GetStatusBarInfo_Error_NotSapGuiStatusBarElement", resourceCulture);
            }
        }
        
        internal static string GetStatusBarInfo_MessageData_ScreenName {
            get {
                return ResourceManager.GetString("GetStatusBarInfo_MessageData_ScreenName", resourceCulture);
            }
        }
        
        internal static string GetStatusBarInfo_MessageDatastopsap_Description {
            get {
                return ResourceManager.GetString("GetStatusBarInfo_MessageDatastopsap_Description", resourceCulture);
            }
        }
        
        internal static string GetStatusBarInfo_MessageId_Description {
            get {
                return ResourceManager.GetString("GetStatusBarInfo_MessageId_Description", resourceCulture);
            }
        }
        
        internal static string GetStatusBarInfo_MessageId_ScreenName {
            get {
                return ResourceManager.GetString("GetStatusBarInfo_MessageId_ScreenName", resourceCulture);
            }
        }
        
        internal static string GetStatusBarInfo_MessageNumber_Description {
            get {
                return ResourceManager.GetString("GetStatusBarInfo_MessageNumber_Description", resourceCulture);
            }
        }
        
        internal static string GetStatusBarInfo_MessageNumber_ScreenName {
            get {
                return ResourceManager.GetString("GetStatusBarInfo_MessageNumber_ScreenName", resourceCulture);
            }
        }
        
        internal static string GetStatusBarInfo_MessageText_Description {
            get {
                return ResourceManager.GetString("GetStatusBarInfo_MessageText_Description", resourceCulture);
            }
        }
        
        internal static string GetStatusBarInfo_MessageText_ScreenName {
            get {
                return ResourceManager.GetString("GetStatusBarInfo_MessageText_ScreenName", resourceCulture);
            }
        }
        
        internal static string GetStatusBarInfo_MessageType_Description {
            get {
                return ResourceManager.GetString("GetStatusBarInfo_MessageType_Description", resourceCulture);
            }
        }
        
        internal static string GetStatusBarInfo_MessageType_ScreenName {
            get {
                return ResourceManager.GetString("GetStatusBarInfo_MessageType_ScreenName", resourceCulture);
            }
        }
        
        internal static string GetStatusBarInfo_Option0 {
            get {
                return ResourceManager.GetString("GetStatusBarInfo_Option0", resourceCulture);
            }
        }
        
        internal static string GetStatusBarInfo_Option0_Description {
            get {
                return ResourceManager.GetString("GetStatusBarInfo_Option0_Description", resourceCulture);
            }
        }
        
        internal static string GetStatusBarInfo_Option1 {
            get {
                return ResourceManager.GetString("GetStatusBarInfo_Option1", resourceCulture);
            }
        }
        
        internal static string GetStatusBarInfo_Option1_Description {
            get {
                return ResourceManager.GetString("GetStatusBarInfo_Option1_Description", resourceCulture);
            }
        }
        
        internal static string GetStatusBarInfo_Representation_Option0 {
            get {
                return ResourceManager.GetString("GetStatusBarInfo_Representation_Option0", resourceCulture);
            }
        }
        
        internal static string GetStatusBarInfo_Representation_Option1 {
            get {
                return ResourceManager.GetString("GetStatusBarInfo_Representation_Option1", resourceCulture);
            }
        }
        
        internal static string GetStatusBarInfo_ScreenName {
            get {
                return ResourceManager.GetString("GetStatusBarInfo_ScreenName", resourceCulture);
            }
        }
        
        internal static string GuiMenubar_NotGuiMenu_Exception {
            get {
                return ResourceManager.GetString("GuiMenubar_NotGuiMenu_Exception", resourceCulture);
            }
        }
        
        internal static string Logon_Client_Description {
            get {
                return ResourceManager.GetString("Logon_Client_Description", resourceCulture);
            }
        }
        
        internal static string Logon_Client_ScreenName {
            get {
                return ResourceManager.GetString("Logon_Client_ScreenName", resourceCulture);
            }
        }
        
        internal static string Logon_Description {
            get {
                return ResourceManager.GetString("Logon_Description", resourceCulture);
            }
        }
        
        internal static string Logon_Language_Description {
            get {
                return ResourceManager.GetString("Logon_Language_Description", resourceCulture);
            }
        }
        
        internal static string Logon_Language_ScreenName {
            get {
                return ResourceManager.GetString("Logon_Language_ScreenName", resourceCulture);
            }
        }
        
        internal static string Logon_Option0 {
            get {
                return ResourceManager.GetString("Logon_Option0", resourceCulture);
            }
        }
        
        internal static string Logon_Option0_Description {
            get {
                return ResourceManager.GetString("Logon_Option0_Description", resourceCulture);
            }
        }
        
        internal static string Logon_Option1 {
            get {
                return ResourceManager.GetString("Logon_Option1", resourceCulture);
            }
        }
        
        internal static string Logon_Option1_Description {
            get {
                return ResourceManager.GetString("Logon_Option1_Description", resourceCulture);
            }
        }
        
        internal static string Logon_Option2 {
            get {
                return ResourceManager.GetString("Logon_Option2", resourceCulture);
            }
        }
        
        internal static string Logon_Option2_Description {
            get {
                return ResourceManager.GetString("Logon_Option2_Description", resourceCulture);
            }
        }
        
        internal static string Logon_Password_Description {
            get {
                return ResourceManager.GetString("Logon_Password_Description", resourceCulture);
            }
        }
        
        internal static string Logon_Password_ScreenName {
            get {
                return ResourceManager.GetString("Logon_Password_ScreenName", resourceCulture);
            }
        }
        
        internal static string Logon_PathToLogon_Description {
            get {
                return ResourceManager.GetString("Logon_PathToLogon_Description", resourceCulture);
            }
        }
        
        internal static string Logon_PathToLogon_ScreenName {
            get {
                return ResourceManager.GetString("Logon_PathToLogon_ScreenName", resourceCulture);
            }
        }
        
        internal static string Logon_PathToSapshcut_Description {
            get {
                return ResourceManager.GetString("Logon_PathToSapshcut_Description", resourceCulture);
            }
        }
        
        internal static string Logon_PathToSapshcut_ScreenName {
            get {
                return ResourceManager.GetString("Logon_PathToSapshcut_ScreenName", resourceCulture);
            }
        }
        
        internal static string Logon_Representation_Option0 {
            get {
                return ResourceManager.GetString("Logon_Representation_Option0", resourceCulture);
            }
        }
        
        internal static string Logon_Representation_Option1 {
            get {
                return ResourceManager.GetString("Logon_Representation_Option1", resourceCulture);
            }
        }
        
        internal static string Logon_Representation_Option2 {
            get {
                return ResourceManager.GetString("Logon_Representation_Option2", resourceCulture);
            }
        }
        
        internal static string Logon_ScreenName {
            get {
                return ResourceManager.GetString("Logon_ScreenName", resourceCulture);
            }
        }
        
        internal static string Logon_SecurePassword_Description {
            get {
                return ResourceManager.GetString("Logon_SecurePassword_Description", resourceCulture);
            }
        }
        
        internal static string Logon_SecurePassword_ScreenName {
            get {
                return ResourceManager.GetString("Logon_SecurePassword_ScreenName", resourceCulture);
            }
        }
        
        internal static string Logon_SID_Description {
            get {
                return ResourceManager.GetString("Logon_SID_Description", resourceCulture);
            }
        }
        
        internal static string Logon_SID_ScreenName {
            get {
                return ResourceManager.GetString("Logon_SID_ScreenName", resourceCulture);
            }
        }
        
        internal static string Logon_User_Description {
            get {
                return ResourceManager.GetString("Logon_User_Description", resourceCulture);
            }
        }
        
        internal static string Logon_User_ScreenName {
            get {
                return ResourceManager.GetString("Logon_User_ScreenName", resourceCulture);
            }
        }
        
        internal static string Sap_ClickElement_Description {
            get {
                return ResourceManager.GetString("Sap_ClickElement_Description", resourceCulture);
            }
        }
        
        internal static string Sap_ClickElement_Element_Description {
            get {
                return ResourceManager.GetString("Sap_ClickElement_Element_Description", resourceCulture);
            }
        }
        
        internal static string Sap_ClickElement_Element_ScreenName {
            get {
                return ResourceManager.GetString("Sap_ClickElement_Element_ScreenName", resourceCulture);
            }
        }
        
        internal static string Sap_ClickElement_IsProgrammaticClick_Description {
            get {
                return ResourceManager.GetString("Sap_ClickElement_IsProgrammaticClick_Description", resourceCulture);
            }
        }
        
        internal static string Sap_ClickElement_IsProgrammaticClick_ScreenName {
            get {
                return ResourceManager.GetString("Sap_ClickElement_IsProgrammaticClick_ScreenName", resourceCulture);
            }
        }
        
        internal static string Sap_ClickElement_Option0 {
            get {
                return ResourceManager.GetString("Sap_ClickElement_Option0", resourceCulture);
            }
        }
        
        internal static string Sap_ClickElement_Option0_Description {
            get {
                return ResourceManager.GetString("Sap_ClickElement_Option0_Description", resourceCulture);
            }
        }
        
        internal static string Sap_ClickElement_Option1 {
            get {
                return ResourceManager.GetString("Sap_ClickElement_Option1", resourceCulture);
            }
        }
        
        internal static string Sap_ClickElement_Option1_Description {
            get {
                return ResourceManager.GetString("Sap_ClickElement_Option1_Description", resourceCulture);
            }
        }
        
        internal static string Sap_ClickElement_Representation_Option0 {
            get {
                return ResourceManager.GetString("Sap_ClickElement_Representation_Option0", resourceCulture);
            }
        }
        
        internal static string Sap_ClickElement_Representation_Option1 {
            get {
                return ResourceManager.GetString("Sap_ClickElement_Representation_Option1", resourceCulture);
            }
        }
        
        internal static string Sap_ClickElement_ScreenName {
            get {
                return ResourceManager.GetString("Sap_ClickElement_ScreenName", resourceCulture);
            }
        }
        
        internal static string Sap_ElementExists_Description {
            get {
                return ResourceManager.GetString("Sap_ElementExists_Description", resourceCulture);
            }
        }
        
        internal static string Sap_ElementExists_Representation {
            get {
                return ResourceManager.GetString("Sap_ElementExists_Representation", resourceCulture);
            }
        }
        
        internal static string Sap_ElementExists_Result_Description {
            get {
                return ResourceManager.GetString("Sap_ElementExists_Result_Description", resourceCulture);
            }
        }
        
        internal static string Sap_ElementExists_Result_ScreenName {
            get {
                return ResourceManager.GetString("Sap_ElementExists_Result_ScreenName", resourceCulture);
            }
        }
        
        internal static string Sap_ElementExists_ScreenName {
            get {
                return ResourceManager.GetString("Sap_ElementExists_ScreenName", resourceCulture);
            }
        }
        
        internal static string Sap_EnterTextElement_Description {
            get {
                return ResourceManager.GetString("Sap_EnterTextElement_Description", resourceCulture);
            }
        }
        
        internal static string Sap_EnterTextElement_Option0 {
            get {
                return ResourceManager.GetString("Sap_EnterTextElement_Option0", resourceCulture);
            }
        }
        
        internal static string Sap_EnterTextElement_Option0_Description {
            get {
                return ResourceManager.GetString("Sap_EnterTextElement_Option0_Description", resourceCulture);
            }
        }
        
        internal static string Sap_EnterTextElement_Option0_Representation {
            get {
                return ResourceManager.GetString("Sap_EnterTextElement_Option0_Representation", resourceCulture);
            }
        }
        
        internal static string Sap_EnterTextElement_Option1 {
            get {
                return ResourceManager.GetString("Sap_EnterTextElement_Option1", resourceCulture);
            }
        }
        
        internal static string Sap_EnterTextElement_Option1_Description {
            get {
                return ResourceManager.GetString("Sap_EnterTextElement_Option1_Description", resourceCulture);
            }
        }
        
        internal static string Sap_EnterTextElement_Option1_Representation {
            get {
                return ResourceManager.GetString("Sap_EnterTextElement_Option1_Representation", resourceCulture);
            }
        }
        
        internal static string Sap_EnterTextElement_ScreenName {
            get {
                return ResourceManager.GetString("Sap_EnterTextElement_ScreenName", resourceCulture);
            }
        }
        
        internal static string Sap_FindElement_Description {
            get {
                return ResourceManager.GetString("Sap_FindElement_Description", resourceCulture);
            }
        }
        
        internal static string Sap_FindElement_Element_Description {
            get {
                return ResourceManager.GetString("Sap_FindElement_Element_Description", resourceCulture);
            }
        }
        
        internal static string Sap_FindElement_Element_ScreenName {
            get {
                return ResourceManager.GetString("Sap_FindElement_Element_ScreenName", resourceCulture);
            }
        }
        
        internal static string Sap_FindElement_Representation {
            get {
                return ResourceManager.GetString("Sap_FindElement_Representation", resourceCulture);
            }
        }
        
        internal static string Sap_FindElement_ScreenName {
            get {
                return ResourceManager.GetString("Sap_FindElement_ScreenName", resourceCulture);
            }
        }
        
        internal static string Sap_GetComboBoxEntries_Description {
            get {
                return ResourceManager.GetString("Sap_GetComboBoxEntries_Description", resourceCulture);
            }
        }
        
        internal static string Sap_GetComboBoxEntries_Element_Description {
            get {
                return ResourceManager.GetString("Sap_GetComboBoxEntries_Element_Description", resourceCulture);
            }
        }
        
        internal static string Sap_GetComboBoxEntries_Element_ScreenName {
            get {
                return ResourceManager.GetString("Sap_GetComboBoxEntries_Element_ScreenName", resourceCulture);
            }
        }
        
        internal static string Sap_GetComboBoxEntries_Entries_Description {
            get {
                return ResourceManager.GetString("Sap_GetComboBoxEntries_Entries_Description", resourceCulture);
            }
        }
        
        internal static string Sap_GetComboBoxEntries_Entries_ScreenName {
            get {
                return ResourceManager.GetString("Sap_GetComboBoxEntries_Entries_ScreenName", resourceCulture);
            }
        }
        
        internal static string Sap_GetComboBoxEntries_Representation_Option0 {
            get {
                return ResourceManager.GetString("Sap_GetComboBoxEntries_Representation_Option0", resourceCulture);
            }
        }
        
        internal static string Sap_GetComboBoxEntries_Representation_Option1 {
            get {
                return ResourceManager.GetString("Sap_GetComboBoxEntries_Representation_Option1", resourceCulture);
            }
        }
        
        internal static string Sap_GetComboBoxEntries_ScreenName {
            get {
                return ResourceManager.GetString("Sap_GetComboBoxEntries_ScreenName", resourceCulture);
            }
        }
        
        internal static string Sap_GetProperty_Description {
            get {
                return ResourceManager.GetString("Sap_GetProperty_Description", resourceCulture);
            }
        }
        
        internal static string Sap_GetProperty_Element_Description {
            get {
                return ResourceManager.GetString("Sap_GetProperty_Element_Description", resourceCulture);
            }
        }
        
        internal static string Sap_GetProperty_Element_ScreenName {
            get {
                return ResourceManager.GetString("Sap_GetProperty_Element_ScreenName", resourceCulture);
            }
        }
        
        internal static string Sap_GetProperty_Option0 {
            get {
                return ResourceManager.GetString("Sap_GetProperty_Option0", resourceCulture);
            }
        }
        
        internal static string Sap_GetProperty_Option0_Description {
            get {
                return ResourceManager.GetString("Sap_GetProperty_Option0_Description", resourceCulture);
            }
        }
        
        internal static string Sap_GetProperty_Option0_Representation {
            get {
                return ResourceManager.GetString("Sap_GetProperty_Option0_Representation", resourceCulture);
            }
        }
        
        internal static string Sap_GetProperty_Option1 {
            get {
                return ResourceManager.GetString("Sap_GetProperty_Option1", resourceCulture);
            }
        }
        
        internal static string Sap_GetProperty_Option1_Description {
            get {
                return ResourceManager.GetString("Sap_GetProperty_Option1_Description", resourceCulture);
            }
        }
        
        internal static string Sap_GetProperty_Option1_Representation {
            get {
                return ResourceManager.GetString("Sap_GetProperty_Option1_Representation", resourceCulture);
            }
        }
        
        internal static string Sap_GetProperty_PropertyName_Description {
            get {
                return ResourceManager.GetString("Sap_GetProperty_PropertyName_Description", resourceCulture);
            }
        }
        
        internal static string Sap_GetProperty_PropertyName_ScreenName {
            get {
                return ResourceManager.GetString("Sap_GetProperty_PropertyName_ScreenName", resourceCulture);
            }
        }
        
        internal static string Sap_GetProperty_PropertyValue_Description {
            get {
                return ResourceManager.GetString("Sap_GetProperty_PropertyValue_Description", resourceCulture);
            }
        }
        
        internal static string Sap_GetProperty_PropertyValue_ScreenName {
            get {
                return ResourceManager.GetString("Sap_GetProperty_PropertyValue_ScreenName", resourceCulture);
            }
        }
        
        internal static string Sap_GetProperty_ScreenName {
            get {
                return ResourceManager.GetString("Sap_GetProperty_ScreenName", resourceCulture);
            }
        }
        
        internal static string Sap_GetTable_DataTable_Description {
            get {
                return ResourceManager.GetString("Sap_GetTable_DataTable_Description", resourceCulture);
            }
        }
        
        internal static string Sap_GetTable_DataTable_ScreenName {
            get {
                return ResourceManager.GetString("Sap_GetTable_DataTable_ScreenName", resourceCulture);
            }
        }
        
        internal static string Sap_GetTable_Description {
            get {
                return ResourceManager.GetString("Sap_GetTable_Description", resourceCulture);
            }
        }
        
        internal static string Sap_GetTable_Element_Description {
            get {
                return ResourceManager.GetString("Sap_GetTable_Element_Description", resourceCulture);
            }
        }
        
        internal static string Sap_GetTable_Element_ScreenName {
            get {
                return ResourceManager.GetString("Sap_GetTable_Element_ScreenName", resourceCulture);
            }
        }
        
        internal static string Sap_GetTable_Option0 {
            get {
                return ResourceManager.GetString("Sap_GetTable_Option0", resourceCulture);
            }
        }
        
        internal static string Sap_GetTable_Option0_Description {
            get {
                return ResourceManager.GetString("Sap_GetTable_Option0_Description", resourceCulture);
            }
        }
        
        internal static string Sap_GetTable_Option0_Representation {
            get {
                return ResourceManager.GetString("Sap_GetTable_Option0_Representation", resourceCulture);
            }
        }
        
        internal static string Sap_GetTable_Option1 {
            get {
                return ResourceManager.GetString("Sap_GetTable_Option1", resourceCulture);
            }
        }
        
        internal static string Sap_GetTable_Option1_Description {
            get {
                return ResourceManager.GetString("Sap_GetTable_Option1_Description", resourceCulture);
            }
        }
        
        internal static string Sap_GetTable_Option1_Representation {
            get {
                return ResourceManager.GetString("Sap_GetTable_Option1_Representation", resourceCulture);
            }
        }
        
        internal static string Sap_GetTable_Option2 {
            get {
                return ResourceManager.GetString("Sap_GetTable_Option2", resourceCulture);
            }
        }
        
        internal static string Sap_GetTable_Option2_Description {
            get {
                return ResourceManager.GetString("Sap_GetTable_Option2_Description", resourceCulture);
            }
        }
        
        internal static string Sap_GetTable_Option2_Representation {
            get {
                return ResourceManager.GetString("Sap_GetTable_Option2_Representation", resourceCulture);
            }
        }
        
        internal static string Sap_GetTable_ScreenName {
            get {
                return ResourceManager.GetString("Sap_GetTable_ScreenName", resourceCulture);
            }
        }
        
        internal static string Sap_GetText_Description {
            get {
                return ResourceManager.GetString("Sap_GetText_Description", resourceCulture);
            }
        }
        
        internal static string Sap_GetText_Option0 {
            get {
                return ResourceManager.GetString("Sap_GetText_Option0", resourceCulture);
            }
        }
        
        internal static string Sap_GetText_Option0_Description {
            get {
                return ResourceManager.GetString("Sap_GetText_Option0_Description", resourceCulture);
            }
        }
        
        internal static string Sap_GetText_Option0_Representation {
            get {
                return ResourceManager.GetString("Sap_GetText_Option0_Representation", resourceCulture);
            }
        }
        
        internal static string Sap_GetText_Option1 {
            get {
                return ResourceManager.GetString("Sap_GetText_Option1", resourceCulture);
            }
        }
        
        internal static string Sap_GetText_Option1_Description {
            get {
                return ResourceManager.GetString("Sap_GetText_Option1_Description", resourceCulture);
            }
        }
        
        internal static string Sap_GetText_Option1_Representation {
            get {
                return ResourceManager.GetString("Sap_GetText_Option1_Representation", resourceCulture);
            }
        }
        
        internal static string Sap_GetText_ScreenName {
            get {
                return ResourceManager.GetString("Sap_GetText_ScreenName", resourceCulture);
            }
        }
        
        internal static string Sap_HighlightElement_Description {
            get {
                return ResourceManager.GetString("Sap_HighlightElement_Description", resourceCulture);
            }
        }
        
        internal static string Sap_HighlightElement_Option0 {
            get {
                return ResourceManager.GetString("Sap_HighlightElement_Option0", resourceCulture);
            }
        }
        
        internal static string Sap_HighlightElement_Option0_Description {
            get {
                return ResourceManager.GetString("Sap_HighlightElement_Option0_Description", resourceCulture);
            }
        }
        
        internal static string Sap_HighlightElement_Option0_Representation {
            get {
                return ResourceManager.GetString("Sap_HighlightElement_Option0_Representation", resourceCulture);
            }
        }
        
        internal static string Sap_HighlightElement_Option1 {
            get {
                return ResourceManager.GetString("Sap_HighlightElement_Option1", resourceCulture);
            }
        }
        
        internal static string Sap_HighlightElement_Option1_Description {
            get {
                return ResourceManager.GetString("Sap_HighlightElement_Option1_Description", resourceCulture);
            }
        }
        
        internal static string Sap_HighlightElement_Option1_Representation {
            get {
                return ResourceManager.GetString("Sap_HighlightElement_Option1_Representation", resourceCulture);
            }
        }
        
        internal static string Sap_HighlightElement_ScreenName {
            get {
                return ResourceManager.GetString("Sap_HighlightElement_ScreenName", resourceCulture);
            }
        }
        
        internal static string Sap_SetSelectedComboBoxEntry_Description {
            get {
                return ResourceManager.GetString("Sap_SetSelectedComboBoxEntry_Description", resourceCulture);
            }
        }
        
        internal static string Sap_SetSelectedComboBoxEntry_Element_Description {
            get {
                return ResourceManager.GetString("Sap_SetSelectedComboBoxEntry_Element_Description", resourceCulture);
            }
        }
        
        internal static string Sap_SetSelectedComboBoxEntry_Element_ScreenName {
            get {
                return ResourceManager.GetString("Sap_SetSelectedComboBoxEntry_Element_ScreenName", resourceCulture);
            }
        }
        
        internal static string Sap_SetSelectedComboBoxEntry_EntryKey_Description {
            get {
                return ResourceManager.GetString("Sap_SetSelectedComboBoxEntry_EntryKey_Description", resourceCulture);
            }
        }
        
        internal static string Sap_SetSelectedComboBoxEntry_EntryKey_ScreenName {
            get {
                return ResourceManager.GetString("Sap_SetSelectedComboBoxEntry_EntryKey_ScreenName", resourceCulture);
            }
        }
        
        internal static string Sap_SetSelectedComboBoxEntry_Representation_Option0 {
            get {
                return ResourceManager.GetString("Sap_SetSelectedComboBoxEntry_Representation_Option0", resourceCulture);
            }
        }
        
        internal static string Sap_SetSelectedComboBoxEntry_Representation_Option1 {
            get {
                return ResourceManager.GetString("Sap_SetSelectedComboBoxEntry_Representation_Option1", resourceCulture);
            }
        }
        
        internal static string Sap_SetSelectedComboBoxEntry_ScreenName {
            get {
                return ResourceManager.GetString("Sap_SetSelectedComboBoxEntry_ScreenName", resourceCulture);
            }
        }
        
        internal static string Sap_Toolbar_ElementNotFoundById {
            get {
                return ResourceManager.GetString("Sap_Toolbar_ElementNotFoundById", resourceCulture);
            }
        }
        
        internal static string Sap_Toolbar_ElementNotFoundByToolTip {
            get {
                return ResourceManager.GetString("Sap_Toolbar_ElementNotFoundByToolTip", resourceCulture);
            }
        }
        
        internal static string Sap_WaitForElement_Description {
            get {
                return ResourceManager.GetString("Sap_WaitForElement_Description", resourceCulture);
            }
        }
        
        internal static string Sap_WaitForElement_Option0 {
            get {
                return ResourceManager.GetString("Sap_WaitForElement_Option0", resourceCulture);
            }
        }
        
        internal static string Sap_WaitForElement_Option0_Description {
            get {
                return ResourceManager.GetString("Sap_WaitForElement_Option0_Description", resourceCulture);
            }
        }
        
        internal static string Sap_WaitForElement_Option0_Representation {
            get {
                return ResourceManager.GetString("Sap_WaitForElement_Option0_Representation", resourceCulture);
            }
        }
        
        internal static string Sap_WaitForElement_Option1 {
            get {
                return ResourceManager.GetString("Sap_WaitForElement_Option1", resourceCulture);
            }
        }
        
        internal static string Sap_WaitForElement_Option1_Description {
            get {
                return ResourceManager.GetString("Sap_WaitForElement_Option1_Description", resourceCulture);
            }
        }
        
        internal static string Sap_WaitForElement_Option1_Representation {
            get {
                return ResourceManager.GetString("Sap_WaitForElement_Option1_Representation", resourceCulture);
            }
        }
        
        internal static string Sap_WaitForElement_ScreenName {
            get {
                return ResourceManager.GetString("Sap_WaitForElement_ScreenName", resourceCulture);
            }
        }
        
        internal static string Sap_WaitForElement_Timeout_Description {
            get {
                return ResourceManager.GetString("Sap_WaitForElement_Timeout_Description", resourceCulture);
            }
        }
        
        internal static string Sap_WaitForElement_Timeout_ScreenName {
            get {
                return ResourceManager.GetString("Sap_WaitForElement_Timeout_ScreenName", resourceCulture);
            }
        }
        
        internal static string SapActivity_Path {
            get {
                return ResourceManager.GetString("SapActivity_Path", resourceCulture);
            }
        }
        
        internal static string SapGuiGridElement_Error_IdNotFound {
            get {
                return ResourceManager.GetString("SapGuiGridElement_Error_IdNotFound", resourceCulture);
            }
        }
        
        internal static string SapGuiVComponentElement_CountPropertiesIsZero {
            get {
                return ResourceManager.GetString("SapGuiVComponentElement_CountPropertiesIsZero", resourceCulture);
            }
        }
        
        internal static string SapGuiVComponentElement_PropertyNotFound {
            get {
                return ResourceManager.GetString("SapGuiVComponentElement_PropertyNotFound", resourceCulture);
            }
        }
        
        internal static string SapLogon_SapWindow_NotFound {
            get {
                return ResourceManager.GetString("SapLogon_SapWindow_NotFound", resourceCulture);
            }
        }
        
        internal static string SapUI_TaskCanceledException {
            get {
                return ResourceManager.GetString("SapUI_TaskCanceledException", resourceCulture);
            }
        }
        
        internal static string StartTransaction_Description {
            get {
                return ResourceManager.GetString("StartTransaction_Description", resourceCulture);
            }
        }
        
        internal static string StartTransaction_Representation {
            get {
                return ResourceManager.GetString("StartTransaction_Representation", resourceCulture);
            }
        }
        
        internal static string StartTransaction_ScreenName {
            get {
                return ResourceManager.GetString("StartTransaction_ScreenName", resourceCulture);
            }
        }
        
        internal static string StartTransaction_Transaction_Description {
            get {
                return ResourceManager.GetString("StartTransaction_Transaction_Description", resourceCulture);
            }
        }
        
        internal static string StartTransaction_Transaction_ScreenName {
            get {
                return ResourceManager.GetString("StartTransaction_Transaction_ScreenName", resourceCulture);
            }
        }
    }
}
