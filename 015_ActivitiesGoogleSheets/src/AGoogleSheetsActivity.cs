/*
 * Abstract base for the Google Sheets activities that act on a service already started. Each
 * subclass reads the shared Service property and passes its own inputs to one call on it.
 */
using Activities.GoogleSheets.Core;
using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using Activities.GoogleSheets.Properties;
using VALVINOR.Enums;

namespace Activities.GoogleSheets
{
    [LocalizablePath(nameof(Resources.GoogleSheets_AGoogleSheetsActivity_Path), typeof(Resources))]
    [Image(typeof(AGoogleSheetsActivity), "Activities.GoogleSheets.Icons.google-spreadsheet.png")]
    [PlatformCompatibility(PlatformCompatibilityTypes.Windows, PlatformCompatibilityTypes.Linux)]
    public abstract class AGoogleSheetsActivity : Activity
    {
        /// <summary>
        /// Subclasses call this instance directly in Execute, so a null value throws
        /// NullReferenceException there. Its type matches the Result output of StartService, which
        /// creates one.
        /// </summary>
        [LocalizableScreenName(nameof(Resources.GoogleSheets_AGoogleSheetsActivity_Service_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.GoogleSheets_AGoogleSheetsActivity_Service_Description), typeof(Resources))]
        [IsRequired(true)]
        public GoogleSheetsService Service { get; set; }
    }
}
