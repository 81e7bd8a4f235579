/*
 * Activity that clears a range on one sheet by passing its two inputs to the service's ClearRange.
 * It returns nothing and keeps no state between runs.
 */
using Activities.GoogleSheets.Core;
using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using Activities.GoogleSheets.Properties;

namespace Activities.GoogleSheets
{
    [LocalizableScreenName(nameof(Resources.GoogleSheets_ClearRange_ScreenName), typeof(Resources))]
    [LocalizableRepresentation(nameof(Resources.GoogleSheets_ClearRange_Representation), typeof(Resources))]
    [LocalizableDescription(nameof(Resources.GoogleSheets_ClearRange_Description), typeof(Resources))]
    [PathIndex(80, 30, 80)]
    public class ClearRange : AGoogleSheetsActivity
    {
        /// <summary>
        /// Unlike the inputs of ReadCell, neither SheetName nor Range is marked IsRequired. Both
        /// start from the same Resources defaults that the other activities use.
        /// </summary>
        [LocalizableScreenName(nameof(Resources.GoogleSheets_ClearRange_SheetName_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.GoogleSheets_ClearRange_SheetName_Description), typeof(Resources))]
        public string SheetName { get; set; } = Resources.GoogleSheets_DefaultSheetName;
        [LocalizableScreenName(nameof(Resources.GoogleSheets_ClearRange_Range_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.GoogleSheets_ClearRange_Range_Description), typeof(Resources))]
        public string Range { get; set; } = Resources.GoogleSheets_DefaultRange;
        /// <summary>
        /// Forwards the current property values unchanged. There is no catch here, so anything the
        /// service throws passes out of Execute.
        /// </summary>
        public override void Execute(int? optionID)
        {
            Service.ClearRange(
                SheetName,
                Range
            );
        }
    }
}
