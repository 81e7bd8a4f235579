namespace Activities.Office.Excel.Properties {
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
        
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("Activities.Office.Excel.Properties.Resources", typeof(Resources).Assembly);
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

        public static string ExcelActivityBase_Path {
            get {
                return ResourceManager.GetString("ExcelActivityBase_Path", resourceCulture);
            }
        }

        public static string ExcelCopySheet_ExistingSheetName_Description {
            get {
                return ResourceManager.GetString("ExcelCopySheet_ExistingSheetName_Description", resourceCulture);
            }
        }

        public static string ExcelCopySheet_ExistingSheetName_ScreenName {
            get {
                return ResourceManager.GetString("ExcelCopySheet_ExistingSheetName_ScreenName", resourceCulture);
            }
        }

        public static string ExcelDeleteRange_Description {
            get {
                return ResourceManager.GetString("ExcelDeleteRange_Description", resourceCulture);
            }
        }

        public static string ExcelDeleteRange_Option0 {
            get {
                return ResourceManager.GetString("ExcelDeleteRange_Option0", resourceCulture);
            }
        }

        public static string ExcelDeleteRange_Option0_Description {
            get {
                return ResourceManager.GetString("ExcelDeleteRange_Option0_Description", resourceCulture);
            }
        }

        public static string ExcelDeleteRange_Option1 {
            get {
                return ResourceManager.GetString("ExcelDeleteRange_Option1", resourceCulture);
            }
        }

        public static string ExcelDeleteRange_Option1_Description {
            get {
                return ResourceManager.GetString("ExcelDeleteRange_Option1_Description", resourceCulture);
            }
        }

        public static string ExcelDeleteRange_Representation {
            get {
                return ResourceManager.GetString("ExcelDeleteRange_Representation", resourceCulture);
            }
        }

        public static string ExcelDeleteRange_ScreenName {
            get {
                return ResourceManager.GetString("ExcelDeleteRange_ScreenName", resourceCulture);
            }
        }

        public static string ExcelDeleteRange_Shift_Description {
            get {
                return ResourceManager.GetString("ExcelDeleteRange_Shift_Description", resourceCulture);
            }
        }

        public static string ExcelDeleteRange_Shift_ScreenName {
            get {
                return ResourceManager.GetString("ExcelDeleteRange_Shift_ScreenName", resourceCulture);
            }
        }

        public static string ExcelNPOI_ReadRange_Representation {
            get {
                return ResourceManager.GetString("ExcelNPOI_ReadRange_Representation", resourceCulture);
            }
        }

        public static string ExcelNPOI_RenameSheet_Representation {
            get {
                return ResourceManager.GetString("ExcelNPOI_RenameSheet_Representation", resourceCulture);
            }
        }

        public static string ExcelNpoi_CopySheet_Representation {
            get {
                return ResourceManager.GetString("ExcelNpoi_CopySheet_Representation", resourceCulture);
            }
        }

        public static string ExcelReadCell_Option0 {
            get {
                return ResourceManager.GetString("ExcelReadCell_Option0", resourceCulture);
            }
        }

        public static string ExcelReadCell_Option0_Description {
            get {
                return ResourceManager.GetString("ExcelReadCell_Option0_Description", resourceCulture);
            }
        }

        public static string ExcelReadCell_Option1 {
            get {
                return ResourceManager.GetString("ExcelReadCell_Option1", resourceCulture);
            }
        }

        public static string ExcelReadCell_Option1_Description {
            get {
                return ResourceManager.GetString("ExcelReadCell_Option1_Description", resourceCulture);
            }
        }

        public static string ExcelReadCell_Option1_Representation {
            get {
                return ResourceManager.GetString("ExcelReadCell_Option1_Representation", resourceCulture);
            }
        }

        public static string ExcelReadComment_Author_Description {
            get {
                return ResourceManager.GetString("ExcelReadComment_Author_Description", resourceCulture);
            }
        }

        public static string ExcelReadComment_Author_ScreenName {
            get {
                return ResourceManager.GetString("ExcelReadComment_Author_ScreenName", resourceCulture);
            }
        }

        public static string ExcelReadComment_CommentText_Description {
            get {
                return ResourceManager.GetString("ExcelReadComment_CommentText_Description", resourceCulture);
            }
        }

        public static string ExcelReadComment_CommentText_ScreenName {
            get {
                return ResourceManager.GetString("ExcelReadComment_CommentText_ScreenName", resourceCulture);
            }
        }

        public static string ExcelReadComment_Description {
            get {
                return ResourceManager.GetString("ExcelReadComment_Description", resourceCulture);
            }
        }

        public static string ExcelReadComment_Option0 {
            get {
                return ResourceManager.GetString("ExcelReadComment_Option0", resourceCulture);
            }
        }

        public static string ExcelReadComment_Option0_Description {
            get {
                return ResourceManager.GetString("ExcelReadComment_Option0_Description", resourceCulture);
            }
        }

        public static string ExcelReadComment_Option0_Representation {
            get {
                return ResourceManager.GetString("ExcelReadComment_Option0_Representation", resourceCulture);
            }
        }

        public static string ExcelReadComment_Option1 {
            get {
                return ResourceManager.GetString("ExcelReadComment_Option1", resourceCulture);
            }
        }

        public static string ExcelReadComment_Option1_Description {
            get {
                return ResourceManager.GetString("ExcelReadComment_Option1_Description", resourceCulture);
            }
        }

        public static string ExcelReadComment_Option1_Representation {
            get {
                return ResourceManager.GetString("ExcelReadComment_Option1_Representation", resourceCulture);
            }
        }

        public static string ExcelReadComment_ScreenName {
            get {
                return ResourceManager.GetString("ExcelReadComment_ScreenName", resourceCulture);
            }
        }

        public static string ExcelReadRange_GetTypedValues_Description {
            get {
                return ResourceManager.GetString("ExcelReadRange_GetTypedValues_Description", resourceCulture);
            }
        }

        public static string ExcelReadRange_GetTypedValues_ScreenName {
            get {
                return ResourceManager.GetString("ExcelReadRange_GetTypedValues_ScreenName", resourceCulture);
            }
        }

        public static string ExcelReadRange_IgnoreEmptyRowsColumsAtStart_Description {
            get {
                return ResourceManager.GetString("ExcelReadRange_IgnoreEmptyRowsColumsAtStart_Description", resourceCulture);
            }
        }

        public static string ExcelReadRange_IgnoreEmptyRowsColumsAtStart_ScreenName {
            get {
                return ResourceManager.GetString("ExcelReadRange_IgnoreEmptyRowsColumsAtStart_ScreenName", resourceCulture);
            }
        }

        public static string ExcelSetBorder_Description {
            get {
                return ResourceManager.GetString("ExcelSetBorder_Description", resourceCulture);
            }
        }

        public static string ExcelSetBorder_Representation {
            get {
                return ResourceManager.GetString("ExcelSetBorder_Representation", resourceCulture);
            }
        }

        public static string ExcelSetBorder_ScreenName {
            get {
                return ResourceManager.GetString("ExcelSetBorder_ScreenName", resourceCulture);
            }
        }

        public static string ExcelSetColor_Color_Description {
            get {
                return ResourceManager.GetString("ExcelSetColor_Color_Description", resourceCulture);
            }
        }

        public static string ExcelSetColor_Color_ScreenName {
            get {
                return ResourceManager.GetString("ExcelSetColor_Color_ScreenName", resourceCulture);
            }
        }

        public static string ExcelSetColor_Description {
            get {
                return ResourceManager.GetString("ExcelSetColor_Description", resourceCulture);
            }
        }

        public static string ExcelSetColor_Option0 {
            get {
                return ResourceManager.GetString("ExcelSetColor_Option0", resourceCulture);
            }
        }

        public static string ExcelSetColor_Option0_Description {
            get {
                return ResourceManager.GetString("ExcelSetColor_Option0_Description", resourceCulture);
            }
        }

        public static string ExcelSetColor_Option0_Representation {
            get {
                return ResourceManager.GetString("ExcelSetColor_Option0_Representation", resourceCulture);
            }
        }

        public static string ExcelSetColor_Option1 {
            get {
                return ResourceManager.GetString("ExcelSetColor_Option1", resourceCulture);
            }
        }

        public static string ExcelSetColor_Option1_Description {
            get {
                return ResourceManager.GetString("ExcelSetColor_Option1_Description", resourceCulture);
            }
        }

        public static string ExcelSetColor_Option1_Representation {
            get {
                return ResourceManager.GetString("ExcelSetColor_Option1_Representation", resourceCulture);
            }
        }

        public static string ExcelSetColor_ScreenName {
            get {
                return ResourceManager.GetString("ExcelSetColor_ScreenName", resourceCulture);
            }
        }

        public static string ExcelSetComment_Author_Description {
            get {
                return ResourceManager.GetString("ExcelSetComment_Author_Description", resourceCulture);
            }
        }

        public static string ExcelSetComment_Author_ScreenName {
            get {
                return ResourceManager.GetString("ExcelSetComment_Author_ScreenName", resourceCulture);
            }
        }

        public static string ExcelSetComment_CommentText_Description {
            get {
                return ResourceManager.GetString("ExcelSetComment_CommentText_Description", resourceCulture);
            }
        }

        public static string ExcelSetComment_CommentText_ScreenName {
            get {
                return ResourceManager.GetString("ExcelSetComment_CommentText_ScreenName", resourceCulture);
            }
        }

        public static string ExcelSetComment_Description {
            get {
                return ResourceManager.GetString("ExcelSetComment_Description", resourceCulture);
            }
        }

        public static string ExcelSetComment_Option0 {
            get {
                return ResourceManager.GetString("ExcelSetComment_Option0", resourceCulture);
            }
        }

        public static string ExcelSetComment_Option0_Description {
            get {
                return ResourceManager.GetString("ExcelSetComment_Option0_Description", resourceCulture);
            }
        }

        public static string ExcelSetComment_Option0_Representation {
            get {
                return ResourceManager.GetString("ExcelSetComment_Option0_Representation", resourceCulture);
            }
        }

        public static string ExcelSetComment_Option1 {
            get {
                return ResourceManager.GetString("ExcelSetComment_Option1", resourceCulture);
            }
        }

        public static string ExcelSetComment_Option1_Description {
            get {
                return ResourceManager.GetString("ExcelSetComment_Option1_Description", resourceCulture);
            }
        }

        public static string ExcelSetComment_Option1_Representation {
            get {
                return ResourceManager.GetString("ExcelSetComment_Option1_Representation", resourceCulture);
            }
        }

        public static string ExcelSetComment_ScreenName {
            get {
                return ResourceManager.GetString("ExcelSetComment_ScreenName", resourceCulture);
            }
        }

        public static string ExcelSheetActivity_Path {
            get {
                return ResourceManager.GetString("ExcelSheetActivity_Path", resourceCulture);
            }
        }

        public static string ExcelWriteCell_Option0 {
            get {
                return ResourceManager.GetString("ExcelWriteCell_Option0", resourceCulture);
            }
        }

        public static string ExcelWriteCell_Option0_Description {
            get {
                return ResourceManager.GetString("ExcelWriteCell_Option0_Description", resourceCulture);
            }
        }

        public static string ExcelWriteCell_Option1 {
            get {
                return ResourceManager.GetString("ExcelWriteCell_Option1", resourceCulture);
            }
        }

        public static string ExcelWriteCell_Option1_Description {
            get {
                return ResourceManager.GetString("ExcelWriteCell_Option1_Description", resourceCulture);
            }
        }

        public static string ExcelWriteCell_Option1_Representation {
            get {
                return ResourceManager.GetString("ExcelWriteCell_Option1_Representation", resourceCulture);
            }
        }

        public static string ExcelWriteRange_ConsiderDataType_ScreenName {
            get {
                return ResourceManager.GetString("ExcelWriteRange_ConsiderDataType_ScreenName", resourceCulture);
            }
        }

        public static string Excel_Address_Description {
            get {
                return ResourceManager.GetString("Excel_Address_Description", resourceCulture);
            }
        }

        public static string Excel_Address_ScreenName {
            get {
                return ResourceManager.GetString("Excel_Address_ScreenName", resourceCulture);
            }
        }

        public static string Excel_FilePath_Description {
            get {
                return ResourceManager.GetString("Excel_FilePath_Description", resourceCulture);
            }
        }

        public static string Excel_FilePath_ScreenName {
            get {
                return ResourceManager.GetString("Excel_FilePath_ScreenName", resourceCulture);
            }
        }

        public static string Excel_NoSheetError {
            get {
                return ResourceManager.GetString("Excel_NoSheetError", resourceCulture);
            }
        }

        public static string Excel_RenameSheet_IncorrectFormat {
            get {
                return ResourceManager.GetString("Excel_RenameSheet_IncorrectFormat", resourceCulture);
            }
        }

        public static string Exception_RangeEmpty {
            get {
                return ResourceManager.GetString("Exception_RangeEmpty", resourceCulture);
            }
        }

        public static string Exception_RowLessZero {
            get {
                return ResourceManager.GetString("Exception_RowLessZero", resourceCulture);
            }
        }

        public static string Exception_SheetAlreadyExists {
            get {
                return ResourceManager.GetString("Exception_SheetAlreadyExists", resourceCulture);
            }
        }

        public static string Exception_SheetNotFound {
            get {
                return ResourceManager.GetString("Exception_SheetNotFound", resourceCulture);
            }
        }

        public static string Exception_ValueEmpty {
            get {
                return ResourceManager.GetString("Exception_ValueEmpty", resourceCulture);
            }
        }

        public static string Exception_WorksheetAlreadyExists {
            get {
                return ResourceManager.GetString("Exception_WorksheetAlreadyExists", resourceCulture);
            }
        }

        public static string FindCellsByString_DemandValue_Description {
            get {
                return ResourceManager.GetString("FindCellsByString_DemandValue_Description", resourceCulture);
            }
        }

        public static string FindCellsByString_DemandValue_ScreenName {
            get {
                return ResourceManager.GetString("FindCellsByString_DemandValue_ScreenName", resourceCulture);
            }
        }

        public static string FindCellsByString_Description {
            get {
                return ResourceManager.GetString("FindCellsByString_Description", resourceCulture);
            }
        }

        public static string FindCellsByString_IsFullCompliance_Description {
            get {
                return ResourceManager.GetString("FindCellsByString_IsFullCompliance_Description", resourceCulture);
            }
        }

        public static string FindCellsByString_IsFullCompliance_ScreenName {
            get {
                return ResourceManager.GetString("FindCellsByString_IsFullCompliance_ScreenName", resourceCulture);
            }
        }

        public static string FindCellsByString_Representation {
            get {
                return ResourceManager.GetString("FindCellsByString_Representation", resourceCulture);
            }
        }

        public static string FindCellsByString_Result_Description {
            get {
                return ResourceManager.GetString("FindCellsByString_Result_Description", resourceCulture);
            }
        }

        public static string FindCellsByString_Result_ScreenName {
            get {
                return ResourceManager.GetString("FindCellsByString_Result_ScreenName", resourceCulture);
            }
        }

        public static string FindCellsByString_ScreenName {
            get {
                return ResourceManager.GetString("FindCellsByString_ScreenName", resourceCulture);
            }
        }

        public static string ReadCell_CellValue_Description {
            get {
                return ResourceManager.GetString("ReadCell_CellValue_Description", resourceCulture);
            }
        }

        public static string ReadCell_CellValue_ScreenName {
            get {
                return ResourceManager.GetString("ReadCell_CellValue_ScreenName", resourceCulture);
            }
        }

        public static string ReadCell_Option0_Representation {
            get {
                return ResourceManager.GetString("ReadCell_Option0_Representation", resourceCulture);
            }
        }

        public static string ReadRange_DataTableResult_Description {
            get {
                return ResourceManager.GetString("ReadRange_DataTableResult_Description", resourceCulture);
            }
        }

        public static string ReadRange_DataTableResult_ScreenName {
            get {
                return ResourceManager.GetString("ReadRange_DataTableResult_ScreenName", resourceCulture);
            }
        }

        public static string RenameSheet_SheetName_Description {
            get {
                return ResourceManager.GetString("RenameSheet_SheetName_Description", resourceCulture);
            }
        }

        public static string RenameSheet_SheetName_ScreenName {
            get {
                return ResourceManager.GetString("RenameSheet_SheetName_ScreenName", resourceCulture);
            }
        }

        public static string WriteCell_Option0_Representation {
            get {
                return ResourceManager.GetString("WriteCell_Option0_Representation", resourceCulture);
            }
        }
    }
}
