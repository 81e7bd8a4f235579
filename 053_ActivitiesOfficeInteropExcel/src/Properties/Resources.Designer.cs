namespace Activities.Office.InteropExcel.Properties {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Activities.Office.InteropExcel.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string ClosedConnectionExcel_Description {
            get {
                return ResourceManager.GetString("ClosedConnectionExcel_Description", resourceCulture);
            }
        }
        
        public static string ClosedConnectionExcel_Representation {
            get {
                return ResourceManager.GetString("ClosedConnectionExcel_Representation", resourceCulture);
            }
        }
        
        public static string ClosedConnectionExcel_ScreenName {
            get {
                return ResourceManager.GetString("ClosedConnectionExcel_ScreenName", resourceCulture);
            }
        }
        
        public static string ConnectExcel_Description {
            get {
                return ResourceManager.GetString("ConnectExcel_Description", resourceCulture);
            }
        }
        
        public static string ConnectExcel_Representation {
            get {
                return ResourceManager.GetString("ConnectExcel_Representation", resourceCulture);
            }
        }
        
        public static string ConnectExcel_ScreenName {
            get {
                return ResourceManager.GetString("ConnectExcel_ScreenName", resourceCulture);
            }
        }
        
        public static string ConnectExcel_SecurePassword_Description {
            get {
                return ResourceManager.GetString("ConnectExcel_SecurePassword_Description", resourceCulture);
            }
        }
        
        public static string ConnectExcel_SecurePassword_ScreenName {
            get {
                return ResourceManager.GetString("ConnectExcel_SecurePassword_ScreenName", resourceCulture);
            }
        }
        
        public static string CopySheet_ExcelDestinationPath_Description {
            get {
                return ResourceManager.GetString("CopySheet_ExcelDestinationPath_Description", resourceCulture);
            }
        }
        
        public static string CopySheet_ExcelDestinationPath_ScreenName {
            get {
                return ResourceManager.GetString("CopySheet_ExcelDestinationPath_ScreenName", resourceCulture);
            }
        }
        
        public static string CopySheet_Option0 {
            get {
                return ResourceManager.GetString("CopySheet_Option0", resourceCulture);
            }
        }
        
        public static string CopySheet_Option0_Description {
            get {
                return ResourceManager.GetString("CopySheet_Option0_Description", resourceCulture);
            }
        }
        
        public static string CopySheet_Option1 {
            get {
                return ResourceManager.GetString("CopySheet_Option1", resourceCulture);
            }
        }
        
        public static string CopySheet_Option1_Description {
            get {
                return ResourceManager.GetString("CopySheet_Option1_Description", resourceCulture);
            }
        }
        
        public static string CopySheet_Option1_Representation {
            get {
                return ResourceManager.GetString("CopySheet_Option1_Representation", resourceCulture);
            }
        }
        
        public static string CreatePivot_ColumnParameters_Description {
            get {
                return ResourceManager.GetString("CreatePivot_ColumnParameters_Description", resourceCulture);
            }
        }
        
        public static string CreatePivot_ColumnParameters_ScreenName {
            get {
                return ResourceManager.GetString("CreatePivot_ColumnParameters_ScreenName", resourceCulture);
            }
        }
        
        public static string CreatePivot_Description {
            get {
                return ResourceManager.GetString("CreatePivot_Description", resourceCulture);
            }
        }
        
        public static string CreatePivot_Function_ScreenName {
            get {
                return ResourceManager.GetString("CreatePivot_Function_ScreenName", resourceCulture);
            }
        }
        
        public static string CreatePivot_PivotOnNewPage_Description {
            get {
                return ResourceManager.GetString("CreatePivot_PivotOnNewPage_Description", resourceCulture);
            }
        }
        
        public static string CreatePivot_PivotOnNewPage_ScreenName {
            get {
                return ResourceManager.GetString("CreatePivot_PivotOnNewPage_ScreenName", resourceCulture);
            }
        }
        
        public static string CreatePivot_Representation {
            get {
                return ResourceManager.GetString("CreatePivot_Representation", resourceCulture);
            }
        }
        
        public static string CreatePivot_RowParameters_ScreenName {
            get {
                return ResourceManager.GetString("CreatePivot_RowParameters_ScreenName", resourceCulture);
            }
        }
        
        public static string CreatePivot_ScreenName {
            get {
                return ResourceManager.GetString("CreatePivot_ScreenName", resourceCulture);
            }
        }
        
        public static string CreatePivot_TableName_Description {
            get {
                return ResourceManager.GetString("CreatePivot_TableName_Description", resourceCulture);
            }
        }
        
        public static string CreatePivot_TableName_ScreenName {
            get {
                return ResourceManager.GetString("CreatePivot_TableName_ScreenName", resourceCulture);
            }
        }
        
        public static string CreatePivot_TableResultCell_Description {
            get {
                return ResourceManager.GetString("CreatePivot_TableResultCell_Description", resourceCulture);
            }
        }
        
        public static string CreatePivot_TableResultCell_ScreenName {
            get {
                return ResourceManager.GetString("CreatePivot_TableResultCell_ScreenName", resourceCulture);
            }
        }
        
        public static string CreatePivot_ValueParameters_ScreenName {
            get {
                return ResourceManager.GetString("CreatePivot_ValueParameters_ScreenName", resourceCulture);
            }
        }
        
        public static string DeleteColumn_Description {
            get {
                return ResourceManager.GetString("DeleteColumn_Description", resourceCulture);
            }
        }
        
        public static string DeleteColumn_Option0_Description {
            get {
                return ResourceManager.GetString("DeleteColumn_Option0_Description", resourceCulture);
            }
        }
        
        public static string DeleteColumn_Option1_Description {
            get {
                return ResourceManager.GetString("DeleteColumn_Option1_Description", resourceCulture);
            }
        }
        
        public static string DeleteColumn_Option2_Description {
            get {
                return ResourceManager.GetString("DeleteColumn_Option2_Description", resourceCulture);
            }
        }
        
        public static string DeleteColumn_Representation {
            get {
                return ResourceManager.GetString("DeleteColumn_Representation", resourceCulture);
            }
        }
        
        public static string DeleteColumn_Representation_Option1 {
            get {
                return ResourceManager.GetString("DeleteColumn_Representation_Option1", resourceCulture);
            }
        }
        
        public static string DeleteColumn_Representation_Option2 {
            get {
                return ResourceManager.GetString("DeleteColumn_Representation_Option2", resourceCulture);
            }
        }
        
        public static string DeleteColumn_ScreenName {
            get {
                return ResourceManager.GetString("DeleteColumn_ScreenName", resourceCulture);
            }
        }
        
        public static string DeleteOrRenameRange_Description {
            get {
                return ResourceManager.GetString("DeleteOrRenameRange_Description", resourceCulture);
            }
        }
        
        public static string DeleteOrRenameRange_Exception_NewNameIsNull {
            get {
                return ResourceManager.GetString("DeleteOrRenameRange_Exception_NewNameIsNull", resourceCulture);
            }
        }
        
        public static string DeleteOrRenameRange_NewName_Description {
            get {
                return ResourceManager.GetString("DeleteOrRenameRange_NewName_Description", resourceCulture);
            }
        }
        
        public static string DeleteOrRenameRange_NewName_ScreenName {
            get {
                return ResourceManager.GetString("DeleteOrRenameRange_NewName_ScreenName", resourceCulture);
            }
        }
        
        public static string DeleteOrRenameRange_Option0 {
            get {
                return ResourceManager.GetString("DeleteOrRenameRange_Option0", resourceCulture);
            }
        }
        
        public static string DeleteOrRenameRange_Option0_Description {
            get {
                return ResourceManager.GetString("DeleteOrRenameRange_Option0_Description", resourceCulture);
            }
        }
        
        public static string DeleteOrRenameRange_Option1 {
            get {
                return ResourceManager.GetString("DeleteOrRenameRange_Option1", resourceCulture);
            }
        }
        
        public static string DeleteOrRenameRange_Option1_Description {
            get {
                return ResourceManager.GetString("DeleteOrRenameRange_Option1_Description", resourceCulture);
            }
        }
        
        public static string DeleteOrRenameRange_RangeName_Description {
            get {
                return ResourceManager.GetString("DeleteOrRenameRange_RangeName_Description", resourceCulture);
            }
        }
        
        public static string DeleteOrRenameRange_RangeName_ScreenName {
            get {
                return ResourceManager.GetString("DeleteOrRenameRange_RangeName_ScreenName", resourceCulture);
            }
        }
        
        public static string DeleteOrRenameRange_Representation_Option0 {
            get {
                return ResourceManager.GetString("DeleteOrRenameRange_Representation_Option0", resourceCulture);
            }
        }
        
        public static string DeleteOrRenameRange_Representation_Option1 {
            get {
                return ResourceManager.GetString("DeleteOrRenameRange_Representation_Option1", resourceCulture);
            }
        }
        
        public static string DeleteOrRenameRange_ScreenName {
            get {
                return ResourceManager.GetString("DeleteOrRenameRange_ScreenName", resourceCulture);
            }
        }
        
        public static string DeleteRow_CountRow_Description {
            get {
                return ResourceManager.GetString("DeleteRow_CountRow_Description", resourceCulture);
            }
        }
        
        public static string DeleteRow_CountRow_ScreenName {
            get {
                return ResourceManager.GetString("DeleteRow_CountRow_ScreenName", resourceCulture);
            }
        }
        
        public static string DeleteRow_Description {
            get {
                return ResourceManager.GetString("DeleteRow_Description", resourceCulture);
            }
        }
        
        public static string DeleteRow_NumberRow_Description {
            get {
                return ResourceManager.GetString("DeleteRow_NumberRow_Description", resourceCulture);
            }
        }
        
        public static string DeleteRow_NumberRow_ScreenName {
            get {
                return ResourceManager.GetString("DeleteRow_NumberRow_ScreenName", resourceCulture);
            }
        }
        
        public static string DeleteRow_Representation {
            get {
                return ResourceManager.GetString("DeleteRow_Representation", resourceCulture);
            }
        }
        
        public static string DeleteRow_ScreenName {
            get {
                return ResourceManager.GetString("DeleteRow_ScreenName", resourceCulture);
            }
        }
        
        public static string DistinctTable_Column_Description {
            get {
                return ResourceManager.GetString("DistinctTable_Column_Description", resourceCulture);
            }
        }
        
        public static string DistinctTable_Column_ScreenName {
            get {
                return ResourceManager.GetString("DistinctTable_Column_ScreenName", resourceCulture);
            }
        }
        
        public static string DistinctTable_Description {
            get {
                return ResourceManager.GetString("DistinctTable_Description", resourceCulture);
            }
        }
        
        public static string DistinctTable_Representation {
            get {
                return ResourceManager.GetString("DistinctTable_Representation", resourceCulture);
            }
        }
        
        public static string DistinctTable_ScreenName {
            get {
                return ResourceManager.GetString("DistinctTable_ScreenName", resourceCulture);
            }
        }
        
        public static string Error_RangeNameNotFound {
            get {
                return ResourceManager.GetString("Error_RangeNameNotFound", resourceCulture);
            }
        }
        
        public static string Excel_ColumnName_Description {
            get {
                return ResourceManager.GetString("Excel_ColumnName_Description", resourceCulture);
            }
        }
        
        public static string Excel_ColumnName_ScreenName {
            get {
                return ResourceManager.GetString("Excel_ColumnName_ScreenName", resourceCulture);
            }
        }
        
        public static string Excel_ColumnValue_Description {
            get {
                return ResourceManager.GetString("Excel_ColumnValue_Description", resourceCulture);
            }
        }
        
        public static string Excel_ColumnValue_ScreenName {
            get {
                return ResourceManager.GetString("Excel_ColumnValue_ScreenName", resourceCulture);
            }
        }
        
        public static string Excel_CountColumn_Description {
            get {
                return ResourceManager.GetString("Excel_CountColumn_Description", resourceCulture);
            }
        }
        
        public static string Excel_CountColumn_ScreenName {
            get {
                return ResourceManager.GetString("Excel_CountColumn_ScreenName", resourceCulture);
            }
        }
        
        public static string Excel_Operation_Timeout {
            get {
                return ResourceManager.GetString("Excel_Operation_Timeout", resourceCulture);
            }
        }
        
        public static string Excel_SetFormat_Representation {
            get {
                return ResourceManager.GetString("Excel_SetFormat_Representation", resourceCulture);
            }
        }
        
        public static string Excel12_ScreenName {
            get {
                return ResourceManager.GetString("Excel12_ScreenName", resourceCulture);
            }
        }
        
        public static string Excel7_ScreenName {
            get {
                return ResourceManager.GetString("Excel7_ScreenName", resourceCulture);
            }
        }
        
        public static string Excel8_ScreenName {
            get {
                return ResourceManager.GetString("Excel8_ScreenName", resourceCulture);
            }
        }
        
        public static string ExcelInterop_AddDeleteRow_Option0_Representation {
            get {
                return ResourceManager.GetString("ExcelInterop_AddDeleteRow_Option0_Representation", resourceCulture);
            }
        }
        
        public static string ExcelInterop_AddDeleteRow_Option1_Representation {
            get {
                return ResourceManager.GetString("ExcelInterop_AddDeleteRow_Option1_Representation", resourceCulture);
            }
        }
        
        public static string ExcelInterop_AddSheet_Representation {
            get {
                return ResourceManager.GetString("ExcelInterop_AddSheet_Representation", resourceCulture);
            }
        }
        
        public static string ExcelInterop_AppendRange_Representation {
            get {
                return ResourceManager.GetString("ExcelInterop_AppendRange_Representation", resourceCulture);
            }
        }
        
        public static string ExcelInterop_ClearSheet_Representation {
            get {
                return ResourceManager.GetString("ExcelInterop_ClearSheet_Representation", resourceCulture);
            }
        }
        
        public static string ExcelInterop_CopySheet_Representation {
            get {
                return ResourceManager.GetString("ExcelInterop_CopySheet_Representation", resourceCulture);
            }
        }
        
        public static string ExcelVariable_Description {
            get {
                return ResourceManager.GetString("ExcelVariable_Description", resourceCulture);
            }
        }
        
        public static string ExcelVariable_ScreenName {
            get {
                return ResourceManager.GetString("ExcelVariable_ScreenName", resourceCulture);
            }
        }
        
        public static string Exception_Cell_Value {
            get {
                return ResourceManager.GetString("Exception_Cell_Value", resourceCulture);
            }
        }
        
        public static string Exception_ColumnNameEmpty {
            get {
                return ResourceManager.GetString("Exception_ColumnNameEmpty", resourceCulture);
            }
        }
        
        public static string Exception_ExcelWrongData {
            get {
                return ResourceManager.GetString("Exception_ExcelWrongData", resourceCulture);
            }
        }
        
        public static string Exception_FileNotFound {
            get {
                return ResourceManager.GetString("Exception_FileNotFound", resourceCulture);
            }
        }
        
        public static string Exception_NewSheetNameEmpty {
            get {
                return ResourceManager.GetString("Exception_NewSheetNameEmpty", resourceCulture);
            }
        }
        
        public static string Exception_NoPassword {
            get {
                return ResourceManager.GetString("Exception_NoPassword", resourceCulture);
            }
        }
        
        public static string Exception_NoSheetsInExcel {
            get {
                return ResourceManager.GetString("Exception_NoSheetsInExcel", resourceCulture);
            }
        }
        
        public static string Exception_NoSheetsInWorkbook {
            get {
                return ResourceManager.GetString("Exception_NoSheetsInWorkbook", resourceCulture);
            }
        }
        
        public static string Exception_NullExcelApp {
            get {
                return ResourceManager.GetString("Exception_NullExcelApp", resourceCulture);
            }
        }
        
        public static string Exception_ParametersEmpty {
            get {
                return ResourceManager.GetString("Exception_ParametersEmpty", resourceCulture);
            }
        }
        
        public static string Exception_RangeEmpty {
            get {
                return ResourceManager.GetString("Exception_RangeEmpty", resourceCulture);
            }
        }
        
        public static string Exception_RangeNameEmpty {
            get {
                return ResourceManager.GetString("Exception_RangeNameEmpty", resourceCulture);
            }
        }
        
        public static string Exception_ReadOnlyModeEnabled {
            get {
                return ResourceManager.GetString("Exception_ReadOnlyModeEnabled", resourceCulture);
            }
        }
        
        public static string Exception_SheetAlreadyExists {
            get {
                return ResourceManager.GetString("Exception_SheetAlreadyExists", resourceCulture);
            }
        }
        
        public static string Exception_SheetNameCanNotBeEmpty {
            get {
                return ResourceManager.GetString("Exception_SheetNameCanNotBeEmpty", resourceCulture);
            }
        }
        
        public static string Exception_SheetNameEmpty {
            get {
                return ResourceManager.GetString("Exception_SheetNameEmpty", resourceCulture);
            }
        }
        
        public static string Exception_SheetNotFound {
            get {
                return ResourceManager.GetString("Exception_SheetNotFound", resourceCulture);
            }
        }
        
        public static string Exception_TableNameEmpty {
            get {
                return ResourceManager.GetString("Exception_TableNameEmpty", resourceCulture);
            }
        }
        
        public static string Exception_TableResultCellEmpty {
            get {
                return ResourceManager.GetString("Exception_TableResultCellEmpty", resourceCulture);
            }
        }
        
        public static string Exception_ValueEmpty {
            get {
                return ResourceManager.GetString("Exception_ValueEmpty", resourceCulture);
            }
        }
        
        public static string Exception_ValueNotFound {
            get {
                return ResourceManager.GetString("Exception_ValueNotFound", resourceCulture);
            }
        }
        
        public static string InsertColumn_CountColumns_Description {
            get {
                return ResourceManager.GetString("InsertColumn_CountColumns_Description", resourceCulture);
            }
        }
        
        public static string InsertColumn_Description {
            get {
                return ResourceManager.GetString("InsertColumn_Description", resourceCulture);
            }
        }
        
        public static string InsertColumn_Option0 {
            get {
                return ResourceManager.GetString("InsertColumn_Option0", resourceCulture);
            }
        }
        
        public static string InsertColumn_Option0_Description {
            get {
                return ResourceManager.GetString("InsertColumn_Option0_Description", resourceCulture);
            }
        }
        
        public static string InsertColumn_Option1 {
            get {
                return ResourceManager.GetString("InsertColumn_Option1", resourceCulture);
            }
        }
        
        public static string InsertColumn_Option1_Description {
            get {
                return ResourceManager.GetString("InsertColumn_Option1_Description", resourceCulture);
            }
        }
        
        public static string InsertColumn_Option2 {
            get {
                return ResourceManager.GetString("InsertColumn_Option2", resourceCulture);
            }
        }
        
        public static string InsertColumn_Option2_Description {
            get {
                return ResourceManager.GetString("InsertColumn_Option2_Description", resourceCulture);
            }
        }
        
        public static string InsertColumn_Representation {
            get {
                return ResourceManager.GetString("InsertColumn_Representation", resourceCulture);
            }
        }
        
        public static string InsertColumn_Representation_Option1 {
            get {
                return ResourceManager.GetString("InsertColumn_Representation_Option1", resourceCulture);
            }
        }
        
        public static string InsertColumn_Representation_Option2 {
            get {
                return ResourceManager.GetString("InsertColumn_Representation_Option2", resourceCulture);
            }
        }
        
        public static string InsertColumn_ScreenName {
            get {
                return ResourceManager.GetString("InsertColumn_ScreenName", resourceCulture);
            }
        }
        
        public static string InsertRows_CountRow_Description {
            get {
                return ResourceManager.GetString("InsertRows_CountRow_Description", resourceCulture);
            }
        }
        
        public static string InsertRows_CountRow_ScreenName {
            get {
                return ResourceManager.GetString("InsertRows_CountRow_ScreenName", resourceCulture);
            }
        }
        
        public static string InsertRows_Description {
            get {
                return ResourceManager.GetString("InsertRows_Description", resourceCulture);
            }
        }
        
        public static string InsertRows_NumberRow_Description {
            get {
                return ResourceManager.GetString("InsertRows_NumberRow_Description", resourceCulture);
            }
        }
        
        public static string InsertRows_NumberRow_ScreenName {
            get {
                return ResourceManager.GetString("InsertRows_NumberRow_ScreenName", resourceCulture);
            }
        }
        
        public static string InsertRows_Representation {
            get {
                return ResourceManager.GetString("InsertRows_Representation", resourceCulture);
            }
        }
        
        public static string InsertRows_ScreenName {
            get {
                return ResourceManager.GetString("InsertRows_ScreenName", resourceCulture);
            }
        }
        
        public static string InteropExcelActivityBase_Path {
            get {
                return ResourceManager.GetString("InteropExcelActivityBase_Path", resourceCulture);
            }
        }
        
        public static string InteropExcelRangesActivity_Path {
            get {
                return ResourceManager.GetString("InteropExcelRangesActivity_Path", resourceCulture);
            }
        }
        
        public static string InteropExcelRowsColumnsActivity_Path {
            get {
                return ResourceManager.GetString("InteropExcelRowsColumnsActivity_Path", resourceCulture);
            }
        }
        
        public static string InteropExcelSaveAs_Description {
            get {
                return ResourceManager.GetString("InteropExcelSaveAs_Description", resourceCulture);
            }
        }
        
        public static string InteropExcelSaveAs_NewFilePath_Description {
            get {
                return ResourceManager.GetString("InteropExcelSaveAs_NewFilePath_Description", resourceCulture);
            }
        }
        
        public static string InteropExcelSaveAs_NewFilePath_ScreenName {
            get {
                return ResourceManager.GetString("InteropExcelSaveAs_NewFilePath_ScreenName", resourceCulture);
            }
        }
        
        public static string InteropExcelSaveAs_Representation {
            get {
                return ResourceManager.GetString("InteropExcelSaveAs_Representation", resourceCulture);
            }
        }
        
        public static string InteropExcelSaveAs_SaveFormat_Description {
            get {
                return ResourceManager.GetString("InteropExcelSaveAs_SaveFormat_Description", resourceCulture);
            }
        }
        
        public static string InteropExcelSaveAs_SaveFormat_ScreenName {
            get {
                return ResourceManager.GetString("InteropExcelSaveAs_SaveFormat_ScreenName", resourceCulture);
            }
        }
        
        public static string InteropExcelSaveAs_ScreenName {
            get {
                return ResourceManager.GetString("InteropExcelSaveAs_ScreenName", resourceCulture);
            }
        }
        
        public static string InteropExcelSheetActivity_Path {
            get {
                return ResourceManager.GetString("InteropExcelSheetActivity_Path", resourceCulture);
            }
        }
        
        public static string OpenDocumentSpreadsheet_ScreenName {
            get {
                return ResourceManager.GetString("OpenDocumentSpreadsheet_ScreenName", resourceCulture);
            }
        }
        
        public static string OpenXMLStrictWorkbook_ScreenName {
            get {
                return ResourceManager.GetString("OpenXMLStrictWorkbook_ScreenName", resourceCulture);
            }
        }
        
        public static string OpenXMLWorkbook_ScreenName {
            get {
                return ResourceManager.GetString("OpenXMLWorkbook_ScreenName", resourceCulture);
            }
        }
        
        public static string OpenXMLWorkbookMacroEnabled_ScreenName {
            get {
                return ResourceManager.GetString("OpenXMLWorkbookMacroEnabled_ScreenName", resourceCulture);
            }
        }
        
        public static string PDF_ScreenName {
            get {
                return ResourceManager.GetString("PDF_ScreenName", resourceCulture);
            }
        }
        
        public static string ProtectionOptions_pOpt__Description {
            get {
                return ResourceManager.GetString("ProtectionOptions_pOpt__Description", resourceCulture);
            }
        }
        
        public static string ProtectionOptions_pOpt_ScreenName {
            get {
                return ResourceManager.GetString("ProtectionOptions_pOpt_ScreenName", resourceCulture);
            }
        }
        
        public static string ProtectSheet_Description {
            get {
                return ResourceManager.GetString("ProtectSheet_Description", resourceCulture);
            }
        }
        
        public static string ProtectSheet_Representation {
            get {
                return ResourceManager.GetString("ProtectSheet_Representation", resourceCulture);
            }
        }
        
        public static string ProtectSheet_ScreenName {
            get {
                return ResourceManager.GetString("ProtectSheet_ScreenName", resourceCulture);
            }
        }
        
        public static string ReadCell_Representation {
            get {
                return ResourceManager.GetString("ReadCell_Representation", resourceCulture);
            }
        }
        
        public static string ReadFormat_Representation_Option0 {
            get {
                return ResourceManager.GetString("ReadFormat_Representation_Option0", resourceCulture);
            }
        }
        
        public static string ReadFormat_Representation_Option1 {
            get {
                return ResourceManager.GetString("ReadFormat_Representation_Option1", resourceCulture);
            }
        }
        
        public static string ReadOnly_Description {
            get {
                return ResourceManager.GetString("ReadOnly_Description", resourceCulture);
            }
        }
        
        public static string ReadOnly_ScreenName {
            get {
                return ResourceManager.GetString("ReadOnly_ScreenName", resourceCulture);
            }
        }
        
        public static string ReadRange_NameNotFound_Exception {
            get {
                return ResourceManager.GetString("ReadRange_NameNotFound_Exception", resourceCulture);
            }
        }
        
        public static string ReadRange_Representation {
            get {
                return ResourceManager.GetString("ReadRange_Representation", resourceCulture);
            }
        }
        
        public static string ReadRangeInLoop_AddHeaders_Description {
            get {
                return ResourceManager.GetString("ReadRangeInLoop_AddHeaders_Description", resourceCulture);
            }
        }
        
        public static string ReadRangeInLoop_AddHeaders_ScreenName {
            get {
                return ResourceManager.GetString("ReadRangeInLoop_AddHeaders_ScreenName", resourceCulture);
            }
        }
        
        public static string ReadRangeInLoop_Counter_Description {
            get {
                return ResourceManager.GetString("ReadRangeInLoop_Counter_Description", resourceCulture);
            }
        }
        
        public static string ReadRangeInLoop_Counter_ScreenName {
            get {
                return ResourceManager.GetString("ReadRangeInLoop_Counter_ScreenName", resourceCulture);
            }
        }
        
        public static string ReadRangeInLoop_DataTable_Description {
            get {
                return ResourceManager.GetString("ReadRangeInLoop_DataTable_Description", resourceCulture);
            }
        }
        
        public static string ReadRangeInLoop_DataTable_ScreenName {
            get {
                return ResourceManager.GetString("ReadRangeInLoop_DataTable_ScreenName", resourceCulture);
            }
        }
        
        public static string ReadRangeInLoop_Description {
            get {
                return ResourceManager.GetString("ReadRangeInLoop_Description", resourceCulture);
            }
        }
        
        public static string ReadRangeInLoop_Exception_NumberRowsInOutputOutOfRange {
            get {
                return ResourceManager.GetString("ReadRangeInLoop_Exception_NumberRowsInOutputOutOfRange", resourceCulture);
            }
        }
        
        public static string ReadRangeInLoop_Exception_RangeOutOfRange {
            get {
                return ResourceManager.GetString("ReadRangeInLoop_Exception_RangeOutOfRange", resourceCulture);
            }
        }
        
        public static string ReadRangeInLoop_NumberRowsInOutput_Description {
            get {
                return ResourceManager.GetString("ReadRangeInLoop_NumberRowsInOutput_Description", resourceCulture);
            }
        }
        
        public static string ReadRangeInLoop_NumberRowsInOutput_ScreenName {
            get {
                return ResourceManager.GetString("ReadRangeInLoop_NumberRowsInOutput_ScreenName", resourceCulture);
            }
        }
        
        public static string ReadRangeInLoop_Range_Description {
            get {
                return ResourceManager.GetString("ReadRangeInLoop_Range_Description", resourceCulture);
            }
        }
        
        public static string ReadRangeInLoop_Range_ScreenName {
            get {
                return ResourceManager.GetString("ReadRangeInLoop_Range_ScreenName", resourceCulture);
            }
        }
        
        public static string ReadRangeInLoop_Representation {
            get {
                return ResourceManager.GetString("ReadRangeInLoop_Representation", resourceCulture);
            }
        }
        
        public static string ReadRangeInLoop_ScreenName {
            get {
                return ResourceManager.GetString("ReadRangeInLoop_ScreenName", resourceCulture);
            }
        }
        
        public static string RemoveSheet_Representation {
            get {
                return ResourceManager.GetString("RemoveSheet_Representation", resourceCulture);
            }
        }
        
        public static string RenameSheet_Representation {
            get {
                return ResourceManager.GetString("RenameSheet_Representation", resourceCulture);
            }
        }
        
        public static string RunMacro_Code_Description {
            get {
                return ResourceManager.GetString("RunMacro_Code_Description", resourceCulture);
            }
        }
        
        public static string RunMacro_Code_ScreenName {
            get {
                return ResourceManager.GetString("RunMacro_Code_ScreenName", resourceCulture);
            }
        }
        
        public static string RunMacro_Description {
            get {
                return ResourceManager.GetString("RunMacro_Description", resourceCulture);
            }
        }
        
        public static string RunMacro_MacroName_Description {
            get {
                return ResourceManager.GetString("RunMacro_MacroName_Description", resourceCulture);
            }
        }
        
        public static string RunMacro_MacroName_ScreenName {
            get {
                return ResourceManager.GetString("RunMacro_MacroName_ScreenName", resourceCulture);
            }
        }
        
        public static string RunMacro_MacrosException_Description {
            get {
                return ResourceManager.GetString("RunMacro_MacrosException_Description", resourceCulture);
            }
        }
        
        public static string RunMacro_MacrosException_ScreenName {
            get {
                return ResourceManager.GetString("RunMacro_MacrosException_ScreenName", resourceCulture);
            }
        }
        
        public static string RunMacro_MacrosResult_Description {
            get {
                return ResourceManager.GetString("RunMacro_MacrosResult_Description", resourceCulture);
            }
        }
        
        public static string RunMacro_MacrosResult_ScreenName {
            get {
                return ResourceManager.GetString("RunMacro_MacrosResult_ScreenName", resourceCulture);
            }
        }
        
        public static string RunMacro_Option0 {
            get {
                return ResourceManager.GetString("RunMacro_Option0", resourceCulture);
            }
        }
        
        public static string RunMacro_Option1 {
            get {
                return ResourceManager.GetString("RunMacro_Option1", resourceCulture);
            }
        }
        
        public static string RunMacro_Option2 {
            get {
                return ResourceManager.GetString("RunMacro_Option2", resourceCulture);
            }
        }
        
        public static string RunMacro_OptionDescription0 {
            get {
                return ResourceManager.GetString("RunMacro_OptionDescription0", resourceCulture);
            }
        }
        
        public static string RunMacro_OptionDescription1 {
            get {
                return ResourceManager.GetString("RunMacro_OptionDescription1", resourceCulture);
            }
        }
        
        public static string RunMacro_OptionDescription2 {
            get {
                return ResourceManager.GetString("RunMacro_OptionDescription2", resourceCulture);
            }
        }
        
        public static string RunMacro_Params_Description {
            get {
                return ResourceManager.GetString("RunMacro_Params_Description", resourceCulture);
            }
        }
        
        public static string RunMacro_Params_ScreenName {
            get {
                return ResourceManager.GetString("RunMacro_Params_ScreenName", resourceCulture);
            }
        }
        
        public static string RunMacro_Representation_Option0 {
            get {
                return ResourceManager.GetString("RunMacro_Representation_Option0", resourceCulture);
            }
        }
        
        public static string RunMacro_Representation_Option1 {
            get {
                return ResourceManager.GetString("RunMacro_Representation_Option1", resourceCulture);
            }
        }
        
        public static string RunMacro_Representation_Option2 {
            get {
                return ResourceManager.GetString("RunMacro_Representation_Option2", resourceCulture);
            }
        }
        
        public static string RunMacro_ScreenName {
            get {
                return ResourceManager.GetString("RunMacro_ScreenName", resourceCulture);
            }
        }
        
        public static string RunMacro_Timeout_Description {
            get {
                return ResourceManager.GetString("RunMacro_Timeout_Description", resourceCulture);
            }
        }
        
        public static string RunMacro_Timeout_ScreenName {
            get {
                return ResourceManager.GetString("RunMacro_Timeout_ScreenName", resourceCulture);
            }
        }
        
        public static string Scenarios {
            get {
                return ResourceManager.GetString("Scenarios", resourceCulture);
            }
        }
        
        public static string SelectRange_Description {
            get {
                return ResourceManager.GetString("SelectRange_Description", resourceCulture);
            }
        }
        
        public static string SelectRange_Representation {
            get {
                return ResourceManager.GetString("SelectRange_Representation", resourceCulture);
            }
        }
        
        public static string SelectRange_ScreenName {
            get {
                return ResourceManager.GetString("SelectRange_ScreenName", resourceCulture);
            }
        }
        
        public static string SetNameToRange_Description {
            get {
                return ResourceManager.GetString("SetNameToRange_Description", resourceCulture);
            }
        }
        
        public static string SetNameToRange_Option0 {
            get {
                return ResourceManager.GetString("SetNameToRange_Option0", resourceCulture);
            }
        }
        
        public static string SetNameToRange_Option0_Description {
            get {
                return ResourceManager.GetString("SetNameToRange_Option0_Description", resourceCulture);
            }
        }
        
        public static string SetNameToRange_Option1 {
            get {
                return ResourceManager.GetString("SetNameToRange_Option1", resourceCulture);
            }
        }
        
        public static string SetNameToRange_Option1_Description {
            get {
                return ResourceManager.GetString("SetNameToRange_Option1_Description", resourceCulture);
            }
        }
        
        public static string SetNameToRange_RangeName_Description {
            get {
                return ResourceManager.GetString("SetNameToRange_RangeName_Description", resourceCulture);
            }
        }
        
        public static string SetNameToRange_RangeName_ScreenName {
            get {
                return ResourceManager.GetString("SetNameToRange_RangeName_ScreenName", resourceCulture);
            }
        }
        
        public static string SetNameToRange_Representation_Option0 {
            get {
                return ResourceManager.GetString("SetNameToRange_Representation_Option0", resourceCulture);
            }
        }
        
        public static string SetNameToRange_Representation_Option1 {
            get {
                return ResourceManager.GetString("SetNameToRange_Representation_Option1", resourceCulture);
            }
        }
        
        public static string SetNameToRange_ScreenName {
            get {
                return ResourceManager.GetString("SetNameToRange_ScreenName", resourceCulture);
            }
        }
        
        public static string Sheet_Protect_AllowDeletingColumns {
            get {
                return ResourceManager.GetString("Sheet_Protect_AllowDeletingColumns", resourceCulture);
            }
        }
        
        public static string Sheet_Protect_AllowDeletingRows {
            get {
                return ResourceManager.GetString("Sheet_Protect_AllowDeletingRows", resourceCulture);
            }
        }
        
        public static string Sheet_Protect_AllowFiltering {
            get {
                return ResourceManager.GetString("Sheet_Protect_AllowFiltering", resourceCulture);
            }
        }
        
        public static string Sheet_Protect_AllowFormattingCells {
            get {
                return ResourceManager.GetString("Sheet_Protect_AllowFormattingCells", resourceCulture);
            }
        }
        
        public static string Sheet_Protect_AllowFormattingColumns {
            get {
                return ResourceManager.GetString("Sheet_Protect_AllowFormattingColumns", resourceCulture);
            }
        }
        
        public static string Sheet_Protect_AllowFormattingRows {
            get {
                return ResourceManager.GetString("Sheet_Protect_AllowFormattingRows", resourceCulture);
            }
        }
        
        public static string Sheet_Protect_AllowInsertingColumns {
            get {
                return ResourceManager.GetString("Sheet_Protect_AllowInsertingColumns", resourceCulture);
            }
        }
        
        public static string Sheet_Protect_AllowInsertingHyperlinks {
            get {
                return ResourceManager.GetString("Sheet_Protect_AllowInsertingHyperlinks", resourceCulture);
            }
        }
        
        public static string Sheet_Protect_AllowinsertingRows {
            get {
                return ResourceManager.GetString("Sheet_Protect_AllowinsertingRows", resourceCulture);
            }
        }
        
        public static string Sheet_Protect_AllowSorting {
            get {
                return ResourceManager.GetString("Sheet_Protect_AllowSorting", resourceCulture);
            }
        }
        
        public static string Sheet_Protect_AllowUsingPivotTables {
            get {
                return ResourceManager.GetString("Sheet_Protect_AllowUsingPivotTables", resourceCulture);
            }
        }
        
        public static string Sheet_Protect_Contents {
            get {
                return ResourceManager.GetString("Sheet_Protect_Contents", resourceCulture);
            }
        }
        
        public static string Sheet_Protect_DrawingObjects {
            get {
                return ResourceManager.GetString("Sheet_Protect_DrawingObjects", resourceCulture);
            }
        }
        
        public static string SheetProtectionEnum_None {
            get {
                return ResourceManager.GetString("SheetProtectionEnum_None", resourceCulture);
            }
        }
        
        public static string SheetProtectionEnum_UserInterfaceOnly {
            get {
                return ResourceManager.GetString("SheetProtectionEnum_UserInterfaceOnly", resourceCulture);
            }
        }
        
        public static string UnprotectSheet_Description {
            get {
                return ResourceManager.GetString("UnprotectSheet_Description", resourceCulture);
            }
        }
        
        public static string UnprotectSheet_Password_Description {
            get {
                return ResourceManager.GetString("UnprotectSheet_Password_Description", resourceCulture);
            }
        }
        
        public static string UnprotectSheet_Representation {
            get {
                return ResourceManager.GetString("UnprotectSheet_Representation", resourceCulture);
            }
        }
        
        public static string UnprotectSheet_ScreenName {
            get {
                return ResourceManager.GetString("UnprotectSheet_ScreenName", resourceCulture);
            }
        }
        
        public static string Visible_Description {
            get {
                return ResourceManager.GetString("Visible_Description", resourceCulture);
            }
        }
        
        public static string Visible_ScreenName {
            get {
                return ResourceManager.GetString("Visible_ScreenName", resourceCulture);
            }
        }
        
        public static string Workbook_Validate_Exception {
            get {
                return ResourceManager.GetString("Workbook_Validate_Exception", resourceCulture);
            }
        }
        
        public static string Workbook_ValidateExpressionTypes_Exception {
            get {
                return ResourceManager.GetString("Workbook_ValidateExpressionTypes_Exception", resourceCulture);
            }
        }
        
        public static string WriteCelL_Representation {
            get {
                return ResourceManager.GetString("WriteCelL_Representation", resourceCulture);
            }
        }
        
        public static string WriteRange_Representation {
            get {
                return ResourceManager.GetString("WriteRange_Representation", resourceCulture);
            }
        }
        
        public static string WriteRangeWithValue_Representation {
            get {
                return ResourceManager.GetString("WriteRangeWithValue_Representation", resourceCulture);
            }
        }
    }
}
