/*
 * Activity that reads a block of cells into a DataTable. Execute sends the sheet name, the range
 * and the header flag to the service's ReadRange, then stores the table it returns in Result.
 */
using Activities.GoogleSheets.Core;
using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using Activities.GoogleSheets.Properties;
using System.Data;

namespace Activities.GoogleSheets
{
    [LocalizableScreenName(nameof(Resources.GoogleSheets_ReadRange_ScreenName), typeof(Resources))]
    [LocalizableRepresentation(nameof(Resources.GoogleSheets_ReadRange_Representation), typeof(Resources))]
    [LocalizableDescription(nameof(Resources.GoogleSheets_ReadRange_Description), typeof(Resources))]
    [PathIndex(80, 30, 50)]
    public class ReadRange : AGoogleSheetsActivity
    {
        [LocalizableScreenName(nameof(Resources.GoogleSheets_ReadRange_SheetName_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.GoogleSheets_ReadRange_SheetName_Description), typeof(Resources))]
        [IsRequired(true)]
        public string SheetName { get; set; } = Resources.GoogleSheets_DefaultSheetName;
        /// <summary>
        /// Only SheetName is marked required here; Range starts from its Resources default.
        /// </summary>
        [LocalizableScreenName(nameof(Resources.GoogleSheets_ReadRange_Range_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.GoogleSheets_ReadRange_Range_Description), typeof(Resources))]
        public string Range { get; set; } = Resources.GoogleSheets_DefaultRange;
        /// <summary>
        /// Starts as true, so header handling in the service is on unless it is switched off.
        /// AddHeaders on WriteRange has the same default.
        /// </summary>
        [LocalizableScreenName(nameof(Resources.GoogleSheets_ReadRange_WithHeaders_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.GoogleSheets_ReadRange_WithHeaders_Description), typeof(Resources))]
        public bool WithHeaders { get; set; } = true;
        [LocalizableScreenName(nameof(Resources.GoogleSheets_ReadRange_Result_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.GoogleSheets_ReadRange_Result_Description), typeof(Resources))]
        [IsOut(true, false)]
        public DataTable Result { get; set; }
        /// <summary>
        /// As with ReadCell, the previous Result survives only when the service call throws.
        /// </summary>
        public override void Execute(int? optionID)
        {
            Result = Service.ReadRange(
                SheetName,
                Range,
                WithHeaders
            );
        }
    }
}
