namespace Activities.GoogleSheets.Properties
{
    /// <summary>
    /// The part's strings (Resources.resx). No designer or .resx survived for this part, so each key is its text.
    /// </summary>
    public class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        public static global::System.Resources.ResourceManager ResourceManager =>
            resourceMan ??= new global::System.Resources.ResourceManager("Activities.GoogleSheets.Properties.Resources", typeof(Resources).Assembly);

        public static global::System.Globalization.CultureInfo Culture { get; set; }

        public static string GoogleSheets_AGoogleSheetsActivity_Path => ResourceManager.GetString(nameof(GoogleSheets_AGoogleSheetsActivity_Path), Culture);
        public static string GoogleSheets_AGoogleSheetsActivity_Service_Description => ResourceManager.GetString(nameof(GoogleSheets_AGoogleSheetsActivity_Service_Description), Culture);
        public static string GoogleSheets_AGoogleSheetsActivity_Service_ScreenName => ResourceManager.GetString(nameof(GoogleSheets_AGoogleSheetsActivity_Service_ScreenName), Culture);
        public static string GoogleSheets_ClearRange_Description => ResourceManager.GetString(nameof(GoogleSheets_ClearRange_Description), Culture);
        public static string GoogleSheets_ClearRange_Range_Description => ResourceManager.GetString(nameof(GoogleSheets_ClearRange_Range_Description), Culture);
        public static string GoogleSheets_ClearRange_Range_ScreenName => ResourceManager.GetString(nameof(GoogleSheets_ClearRange_Range_ScreenName), Culture);
        public static string GoogleSheets_ClearRange_Representation => ResourceManager.GetString(nameof(GoogleSheets_ClearRange_Representation), Culture);
        public static string GoogleSheets_ClearRange_ScreenName => ResourceManager.GetString(nameof(GoogleSheets_ClearRange_ScreenName), Culture);
        public static string GoogleSheets_ClearRange_SheetName_Description => ResourceManager.GetString(nameof(GoogleSheets_ClearRange_SheetName_Description), Culture);
        public static string GoogleSheets_ClearRange_SheetName_ScreenName => ResourceManager.GetString(nameof(GoogleSheets_ClearRange_SheetName_ScreenName), Culture);
        public static string GoogleSheets_DefaultCell => ResourceManager.GetString(nameof(GoogleSheets_DefaultCell), Culture);
        public static string GoogleSheets_DefaultColor => ResourceManager.GetString(nameof(GoogleSheets_DefaultColor), Culture);
        public static string GoogleSheets_DefaultRange => ResourceManager.GetString(nameof(GoogleSheets_DefaultRange), Culture);
        public static string GoogleSheets_DefaultSheetName => ResourceManager.GetString(nameof(GoogleSheets_DefaultSheetName), Culture);
        public static string GoogleSheets_GetSheetNames_Description => ResourceManager.GetString(nameof(GoogleSheets_GetSheetNames_Description), Culture);
        public static string GoogleSheets_GetSheetNames_Representation => ResourceManager.GetString(nameof(GoogleSheets_GetSheetNames_Representation), Culture);
        public static string GoogleSheets_GetSheetNames_Result_Description => ResourceManager.GetString(nameof(GoogleSheets_GetSheetNames_Result_Description), Culture);
        public static string GoogleSheets_GetSheetNames_Result_ScreenName => ResourceManager.GetString(nameof(GoogleSheets_GetSheetNames_Result_ScreenName), Culture);
        public static string GoogleSheets_GetSheetNames_ScreenName => ResourceManager.GetString(nameof(GoogleSheets_GetSheetNames_ScreenName), Culture);
        public static string GoogleSheets_ReadCell_Cell_Description => ResourceManager.GetString(nameof(GoogleSheets_ReadCell_Cell_Description), Culture);
        public static string GoogleSheets_ReadCell_Cell_ScreenName => ResourceManager.GetString(nameof(GoogleSheets_ReadCell_Cell_ScreenName), Culture);
        public static string GoogleSheets_ReadCell_Description => ResourceManager.GetString(nameof(GoogleSheets_ReadCell_Description), Culture);
        public static string GoogleSheets_ReadCell_IsFormula_Description => ResourceManager.GetString(nameof(GoogleSheets_ReadCell_IsFormula_Description), Culture);
        public static string GoogleSheets_ReadCell_IsFormula_ScreenName => ResourceManager.GetString(nameof(GoogleSheets_ReadCell_IsFormula_ScreenName), Culture);
        public static string GoogleSheets_ReadCell_Representation => ResourceManager.GetString(nameof(GoogleSheets_ReadCell_Representation), Culture);
        public static string GoogleSheets_ReadCell_Result_Description => ResourceManager.GetString(nameof(GoogleSheets_ReadCell_Result_Description), Culture);
        public static string GoogleSheets_ReadCell_Result_ScreenName => ResourceManager.GetString(nameof(GoogleSheets_ReadCell_Result_ScreenName), Culture);
        public static string GoogleSheets_ReadCell_ScreenName => ResourceManager.GetString(nameof(GoogleSheets_ReadCell_ScreenName), Culture);
        public static string GoogleSheets_ReadCell_SheetName_Description => ResourceManager.GetString(nameof(GoogleSheets_ReadCell_SheetName_Description), Culture);
        public static string GoogleSheets_ReadCell_SheetName_ScreenName => ResourceManager.GetString(nameof(GoogleSheets_ReadCell_SheetName_ScreenName), Culture);
        public static string GoogleSheets_ReadRange_Description => ResourceManager.GetString(nameof(GoogleSheets_ReadRange_Description), Culture);
        public static string GoogleSheets_ReadRange_Range_Description => ResourceManager.GetString(nameof(GoogleSheets_ReadRange_Range_Description), Culture);
        public static string GoogleSheets_ReadRange_Range_ScreenName => ResourceManager.GetString(nameof(GoogleSheets_ReadRange_Range_ScreenName), Culture);
        public static string GoogleSheets_ReadRange_Representation => ResourceManager.GetString(nameof(GoogleSheets_ReadRange_Representation), Culture);
        public static string GoogleSheets_ReadRange_Result_Description => ResourceManager.GetString(nameof(GoogleSheets_ReadRange_Result_Description), Culture);
        public static string GoogleSheets_ReadRange_Result_ScreenName => ResourceManager.GetString(nameof(GoogleSheets_ReadRange_Result_ScreenName), Culture);
        public static string GoogleSheets_ReadRange_ScreenName => ResourceManager.GetString(nameof(GoogleSheets_ReadRange_ScreenName), Culture);
        public static string GoogleSheets_ReadRange_SheetName_Description => ResourceManager.GetString(nameof(GoogleSheets_ReadRange_SheetName_Description), Culture);
        public static string GoogleSheets_ReadRange_SheetName_ScreenName => ResourceManager.GetString(nameof(GoogleSheets_ReadRange_SheetName_ScreenName), Culture);
        public static string GoogleSheets_ReadRange_WithHeaders_Description => ResourceManager.GetString(nameof(GoogleSheets_ReadRange_WithHeaders_Description), Culture);
        public static string GoogleSheets_ReadRange_WithHeaders_ScreenName => ResourceManager.GetString(nameof(GoogleSheets_ReadRange_WithHeaders_ScreenName), Culture);
        public static string GoogleSheets_SetBackgroundColorOfRange_Color_Description => ResourceManager.GetString(nameof(GoogleSheets_SetBackgroundColorOfRange_Color_Description), Culture);
        public static string GoogleSheets_SetBackgroundColorOfRange_Color_ScreenName => ResourceManager.GetString(nameof(GoogleSheets_SetBackgroundColorOfRange_Color_ScreenName), Culture);
        public static string GoogleSheets_SetBackgroundColorOfRange_Description => ResourceManager.GetString(nameof(GoogleSheets_SetBackgroundColorOfRange_Description), Culture);
        public static string GoogleSheets_SetBackgroundColorOfRange_Range_Description => ResourceManager.GetString(nameof(GoogleSheets_SetBackgroundColorOfRange_Range_Description), Culture);
        public static string GoogleSheets_SetBackgroundColorOfRange_Range_ScreenName => ResourceManager.GetString(nameof(GoogleSheets_SetBackgroundColorOfRange_Range_ScreenName), Culture);
        public static string GoogleSheets_SetBackgroundColorOfRange_Representation => ResourceManager.GetString(nameof(GoogleSheets_SetBackgroundColorOfRange_Representation), Culture);
        public static string GoogleSheets_SetBackgroundColorOfRange_ScreenName => ResourceManager.GetString(nameof(GoogleSheets_SetBackgroundColorOfRange_ScreenName), Culture);
        public static string GoogleSheets_SetBackgroundColorOfRange_SheetName_Description => ResourceManager.GetString(nameof(GoogleSheets_SetBackgroundColorOfRange_SheetName_Description), Culture);
        public static string GoogleSheets_SetBackgroundColorOfRange_SheetName_ScreenName => ResourceManager.GetString(nameof(GoogleSheets_SetBackgroundColorOfRange_SheetName_ScreenName), Culture);
        public static string GoogleSheets_StartService_CredentialPath_Description => ResourceManager.GetString(nameof(GoogleSheets_StartService_CredentialPath_Description), Culture);
        public static string GoogleSheets_StartService_CredentialPath_ScreenName => ResourceManager.GetString(nameof(GoogleSheets_StartService_CredentialPath_ScreenName), Culture);
        public static string GoogleSheets_StartService_Description => ResourceManager.GetString(nameof(GoogleSheets_StartService_Description), Culture);
        public static string GoogleSheets_StartService_Representation => ResourceManager.GetString(nameof(GoogleSheets_StartService_Representation), Culture);
        public static string GoogleSheets_StartService_Result_Description => ResourceManager.GetString(nameof(GoogleSheets_StartService_Result_Description), Culture);
        public static string GoogleSheets_StartService_Result_ScreenName => ResourceManager.GetString(nameof(GoogleSheets_StartService_Result_ScreenName), Culture);
        public static string GoogleSheets_StartService_ScreenName => ResourceManager.GetString(nameof(GoogleSheets_StartService_ScreenName), Culture);
        public static string GoogleSheets_StartService_SpreadsheetId_Description => ResourceManager.GetString(nameof(GoogleSheets_StartService_SpreadsheetId_Description), Culture);
        public static string GoogleSheets_StartService_SpreadsheetId_ScreenName => ResourceManager.GetString(nameof(GoogleSheets_StartService_SpreadsheetId_ScreenName), Culture);
        public static string GoogleSheets_StopService_Description => ResourceManager.GetString(nameof(GoogleSheets_StopService_Description), Culture);
        public static string GoogleSheets_StopService_Representation => ResourceManager.GetString(nameof(GoogleSheets_StopService_Representation), Culture);
        public static string GoogleSheets_StopService_ScreenName => ResourceManager.GetString(nameof(GoogleSheets_StopService_ScreenName), Culture);
        public static string GoogleSheets_StopService_Service_Description => ResourceManager.GetString(nameof(GoogleSheets_StopService_Service_Description), Culture);
        public static string GoogleSheets_StopService_Service_ScreenName => ResourceManager.GetString(nameof(GoogleSheets_StopService_Service_ScreenName), Culture);
        public static string GoogleSheets_WriteCell_Cell_Description => ResourceManager.GetString(nameof(GoogleSheets_WriteCell_Cell_Description), Culture);
        public static string GoogleSheets_WriteCell_Cell_ScreenName => ResourceManager.GetString(nameof(GoogleSheets_WriteCell_Cell_ScreenName), Culture);
        public static string GoogleSheets_WriteCell_Description => ResourceManager.GetString(nameof(GoogleSheets_WriteCell_Description), Culture);
        public static string GoogleSheets_WriteCell_IsFormula_Description => ResourceManager.GetString(nameof(GoogleSheets_WriteCell_IsFormula_Description), Culture);
        public static string GoogleSheets_WriteCell_IsFormula_ScreenName => ResourceManager.GetString(nameof(GoogleSheets_WriteCell_IsFormula_ScreenName), Culture);
        public static string GoogleSheets_WriteCell_Representation => ResourceManager.GetString(nameof(GoogleSheets_WriteCell_Representation), Culture);
        public static string GoogleSheets_WriteCell_ScreenName => ResourceManager.GetString(nameof(GoogleSheets_WriteCell_ScreenName), Culture);
        public static string GoogleSheets_WriteCell_SheetName_Description => ResourceManager.GetString(nameof(GoogleSheets_WriteCell_SheetName_Description), Culture);
        public static string GoogleSheets_WriteCell_SheetName_ScreenName => ResourceManager.GetString(nameof(GoogleSheets_WriteCell_SheetName_ScreenName), Culture);
        public static string GoogleSheets_WriteCell_Value_Description => ResourceManager.GetString(nameof(GoogleSheets_WriteCell_Value_Description), Culture);
        public static string GoogleSheets_WriteCell_Value_ScreenName => ResourceManager.GetString(nameof(GoogleSheets_WriteCell_Value_ScreenName), Culture);
        public static string GoogleSheets_WriteRange_AddHeaders_Description => ResourceManager.GetString(nameof(GoogleSheets_WriteRange_AddHeaders_Description), Culture);
        public static string GoogleSheets_WriteRange_AddHeaders_ScreenName => ResourceManager.GetString(nameof(GoogleSheets_WriteRange_AddHeaders_ScreenName), Culture);
        public static string GoogleSheets_WriteRange_DataTable_Description => ResourceManager.GetString(nameof(GoogleSheets_WriteRange_DataTable_Description), Culture);
        public static string GoogleSheets_WriteRange_DataTable_ScreenName => ResourceManager.GetString(nameof(GoogleSheets_WriteRange_DataTable_ScreenName), Culture);
        public static string GoogleSheets_WriteRange_Description => ResourceManager.GetString(nameof(GoogleSheets_WriteRange_Description), Culture);
        public static string GoogleSheets_WriteRange_Representation => ResourceManager.GetString(nameof(GoogleSheets_WriteRange_Representation), Culture);
        public static string GoogleSheets_WriteRange_ScreenName => ResourceManager.GetString(nameof(GoogleSheets_WriteRange_ScreenName), Culture);
        public static string GoogleSheets_WriteRange_SheetName_Description => ResourceManager.GetString(nameof(GoogleSheets_WriteRange_SheetName_Description), Culture);
        public static string GoogleSheets_WriteRange_SheetName_ScreenName => ResourceManager.GetString(nameof(GoogleSheets_WriteRange_SheetName_ScreenName), Culture);
        public static string GoogleSheets_WriteRange_StartingCell_Description => ResourceManager.GetString(nameof(GoogleSheets_WriteRange_StartingCell_Description), Culture);
        public static string GoogleSheets_WriteRange_StartingCell_ScreenName => ResourceManager.GetString(nameof(GoogleSheets_WriteRange_StartingCell_ScreenName), Culture);
    }
}
