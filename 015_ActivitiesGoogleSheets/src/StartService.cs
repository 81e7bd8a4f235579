/*
 * Activity that creates the GoogleSheetsService that the other activities work on. It builds a new
 * service from a credential file path and a spreadsheet ID and exposes it as Result. That Result
 * is what the Service input of the sheet activities and StopService takes, so a workflow runs this
 * activity first and StopService last. It derives from Activity directly, so it repeats the group
 * path, icon and platform attributes that AGoogleSheetsActivity carries.
 */
using Activities.GoogleSheets.Core;
using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using Activities.GoogleSheets.Properties;
using VALVINOR.Enums;

namespace Activities.GoogleSheets
{
    [LocalizablePath(nameof(Resources.GoogleSheets_AGoogleSheetsActivity_Path), typeof(Resources))]
    [LocalizableScreenName(nameof(Resources.GoogleSheets_StartService_ScreenName), typeof(Resources))]
    [LocalizableRepresentation(nameof(Resources.GoogleSheets_StartService_Representation), typeof(Resources))]
    [LocalizableDescription(nameof(Resources.GoogleSheets_StartService_Description), typeof(Resources))]
    [Image(typeof(StartService), "Activities.GoogleSheets.Icons.google-spreadsheet.png")]
    [PathIndex(80, 30, 10)]
    [PlatformCompatibility(PlatformCompatibilityTypes.Windows, PlatformCompatibilityTypes.Linux)]
    public class StartService : Activity
    {
        /// <summary>
        /// Chosen through a file picker and handed unchanged to the GoogleSheetsService
        /// constructor, together with SpreadsheetId.
        /// </summary>
        [LocalizableScreenName(nameof(Resources.GoogleSheets_StartService_CredentialPath_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.GoogleSheets_StartService_CredentialPath_Description), typeof(Resources))]
        [IsFilePathChooser(FileType.File, true)]
        [IsRequired(true)]
        public string CredentialPath { get; set; }
        [LocalizableScreenName(nameof(Resources.GoogleSheets_StartService_SpreadsheetId_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.GoogleSheets_StartService_SpreadsheetId_Description), typeof(Resources))]
        [IsRequired(true)]
        public string SpreadsheetId { get; set; }
        [LocalizableScreenName(nameof(Resources.GoogleSheets_StartService_Result_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.GoogleSheets_StartService_Result_Description), typeof(Resources))]
        [IsOut(true, false)]
        public GoogleSheetsService Result { get; set; }
        /// <summary>
        /// Every run builds a fresh service and overwrites Result. This code does not stop an
        /// instance created by an earlier run.
        /// </summary>
        public override void Execute(int? optionID)
        {
            Result = new GoogleSheetsService(CredentialPath, SpreadsheetId);
        }
    }
}
