/*
 * Activity that reads a single cell. Execute passes the sheet name, the cell reference and the
 * formula flag to the service's ReadCell, then stores the returned string in Result. All three
 * inputs are marked required. The sheet and cell start from Resources defaults shared with
 * WriteCell and the range activities.
 */
using Activities.GoogleSheets.Core;
using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using Activities.GoogleSheets.Properties;

namespace Activities.GoogleSheets
{
    [LocalizableScreenName(nameof(Resources.GoogleSheets_ReadCell_ScreenName), typeof(Resources))]
    [LocalizableRepresentation(nameof(Resources.GoogleSheets_ReadCell_Representation), typeof(Resources))]
    [LocalizableDescription(nameof(Resources.GoogleSheets_ReadCell_Description), typeof(Resources))]
    [PathIndex(80, 30, 30)]
    public class ReadCell : AGoogleSheetsActivity
    {
        /// <summary>
        /// Passed through as the third argument, and the service decides what it changes. Because a
        /// bool defaults to false, an unset flag selects the false case.
        /// </summary>
        [LocalizableScreenName(nameof(Resources.GoogleSheets_ReadCell_IsFormula_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.GoogleSheets_ReadCell_IsFormula_Description), typeof(Resources))]
        [IsRequired(true)]
        public bool IsFormula { get; set; }
        [LocalizableScreenName(nameof(Resources.GoogleSheets_ReadCell_SheetName_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.GoogleSheets_ReadCell_SheetName_Description), typeof(Resources))]
        [IsRequired(true)]
        public string SheetName { get; set; } = Resources.GoogleSheets_DefaultSheetName;
        [LocalizableScreenName(nameof(Resources.GoogleSheets_ReadCell_Cell_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.GoogleSheets_ReadCell_Cell_Description), typeof(Resources))]
        [IsRequired(true)]
        public string Cell { get; set; } = Resources.GoogleSheets_DefaultCell;
        [LocalizableScreenName(nameof(Resources.GoogleSheets_ReadCell_Result_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.GoogleSheets_ReadCell_Result_Description), typeof(Resources))]
        [IsOut(true, false)]
        public string Result { get; set; }
        /// <summary>
        /// Result is overwritten on every run, even with null. If the service call throws, the
        /// assignment never happens and the earlier Result stays.
        /// </summary>
        public override void Execute(int? optionID)
        {
            Result = Service.ReadCell(
                SheetName,
                Cell,
                IsFormula
            );
        }
    }
}
