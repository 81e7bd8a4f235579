/*
 * Activity that writes one cell. Execute passes the sheet name, the cell reference, the text value
 * and the formula flag to the service's WriteCell, and it sets no output. It mirrors ReadCell,
 * with the same defaults and required flags for the sheet and cell, plus the Value to write.
 */
using Activities.GoogleSheets.Core;
using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using Activities.GoogleSheets.Properties;

namespace Activities.GoogleSheets
{
    [LocalizableScreenName(nameof(Resources.GoogleSheets_WriteCell_ScreenName), typeof(Resources))]
    [LocalizableRepresentation(nameof(Resources.GoogleSheets_WriteCell_Representation), typeof(Resources))]
    [LocalizableDescription(nameof(Resources.GoogleSheets_WriteCell_Description), typeof(Resources))]
    [PathIndex(80, 30, 40)]
    public class WriteCell : AGoogleSheetsActivity
    {
        [LocalizableScreenName(nameof(Resources.GoogleSheets_WriteCell_IsFormula_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.GoogleSheets_WriteCell_IsFormula_Description), typeof(Resources))]
        [IsRequired(true)]
        public bool IsFormula { get; set; }
        [LocalizableScreenName(nameof(Resources.GoogleSheets_WriteCell_SheetName_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.GoogleSheets_WriteCell_SheetName_Description), typeof(Resources))]
        [IsRequired(true)]
        public string SheetName { get; set; } = Resources.GoogleSheets_DefaultSheetName;
        [LocalizableScreenName(nameof(Resources.GoogleSheets_WriteCell_Cell_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.GoogleSheets_WriteCell_Cell_Description), typeof(Resources))]
        [IsRequired(true)]
        public string Cell { get; set; } = Resources.GoogleSheets_DefaultCell;
        /// <summary>
        /// Has no initializer, so it is null unless set. Its text is sent as is, and IsFormula
        /// tells the service how to treat it.
        /// </summary>
        [LocalizableScreenName(nameof(Resources.GoogleSheets_WriteCell_Value_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.GoogleSheets_WriteCell_Value_Description), typeof(Resources))]
        [IsRequired(true)]
        public string Value { get; set; }
        /// <summary>
        /// The argument order here is sheet, cell, value, flag, while ReadCell passes sheet, cell,
        /// flag.
        /// </summary>
        public override void Execute(int? optionID)
        {
            Service.WriteCell(
                SheetName,
                Cell,
                Value,
                IsFormula
            );
        }
    }
}
