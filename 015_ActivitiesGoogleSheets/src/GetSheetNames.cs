/*
 * Activity that fetches the sheet names from the service and exposes them as its Result output. It
 * takes no input besides the shared Service.
 */
using Activities.GoogleSheets.Core;
using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using Activities.GoogleSheets.Properties;
using System.Collections.Generic;

namespace Activities.GoogleSheets
{
    [LocalizableScreenName(nameof(Resources.GoogleSheets_GetSheetNames_ScreenName), typeof(Resources))]
    [LocalizableRepresentation(nameof(Resources.GoogleSheets_GetSheetNames_Representation), typeof(Resources))]
    [LocalizableDescription(nameof(Resources.GoogleSheets_GetSheetNames_Description), typeof(Resources))]
    [PathIndex(80, 30, 20)]
    public class GetSheetNames : AGoogleSheetsActivity
    {
        [LocalizableScreenName(nameof(Resources.GoogleSheets_GetSheetNames_Result_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.GoogleSheets_GetSheetNames_Result_Description), typeof(Resources))]
        [IsOut(true, false)]
        public List<string> Result { get; set; }
        /// <summary>
        /// Each run replaces Result with the list the service returns, so the list from an earlier
        /// run is neither kept nor merged.
        /// </summary>
        public override void Execute(int? optionID)
        {
            Result = Service.GetSheetNames();
        }
    }
}
