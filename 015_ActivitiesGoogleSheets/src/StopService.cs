/*
 * Activity that ends a service session by calling Stop on the GoogleSheetsService it is given. It
 * derives from Activity directly, so it declares its own Service input and group attributes rather
 * than taking them from AGoogleSheetsActivity.
 */
using Activities.GoogleSheets.Core;
using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using Activities.GoogleSheets.Properties;
using VALVINOR.Enums;

namespace Activities.GoogleSheets
{
    [LocalizablePath(nameof(Resources.GoogleSheets_AGoogleSheetsActivity_Path), typeof(Resources))]
    [LocalizableScreenName(nameof(Resources.GoogleSheets_StopService_ScreenName), typeof(Resources))]
    [LocalizableRepresentation(nameof(Resources.GoogleSheets_StopService_Representation), typeof(Resources))]
    [LocalizableDescription(nameof(Resources.GoogleSheets_StopService_Description), typeof(Resources))]
    [Image(typeof(StopService), "Activities.GoogleSheets.Icons.google-spreadsheet.png")]
    [PathIndex(80, 30, 90)]
    [PlatformCompatibility(PlatformCompatibilityTypes.Windows, PlatformCompatibilityTypes.Linux)]
    public class StopService : Activity
    {
        [LocalizableScreenName(nameof(Resources.GoogleSheets_StopService_Service_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.GoogleSheets_StopService_Service_Description), typeof(Resources))]
        [IsRequired(true)]
        public GoogleSheetsService Service { get; set; }
        /// <summary>
        /// Only Stop is called, and Service still refers to the same object afterwards. A null
        /// Service throws NullReferenceException.
        /// </summary>
        public override void Execute(int? optionID)
        {
            Service.Stop();
        }
    }
}
