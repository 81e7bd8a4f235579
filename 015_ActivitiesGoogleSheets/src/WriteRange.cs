/*
 * Activity that writes a DataTable onto a sheet. Execute sends the sheet name, the starting cell,
 * the table and the header flag to the service's WriteRange. No end cell is passed, so the service
 * has only the table to go on for the size of the written block. ReadRange, by contrast, takes a
 * full range.
 */
using Activities.GoogleSheets.Core;
using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using Activities.GoogleSheets.Properties;
using System.Data;

namespace Activities.GoogleSheets
{
    [LocalizableScreenName(nameof(Resources.GoogleSheets_WriteRange_ScreenName), typeof(Resources))]
    [LocalizableRepresentation(nameof(Resources.GoogleSheets_WriteRange_Representation), typeof(Resources))]
    [LocalizableDescription(nameof(Resources.GoogleSheets_WriteRange_Description), typeof(Resources))]
    [PathIndex(80, 30, 60)]
    public class WriteRange : AGoogleSheetsActivity
    {
        [LocalizableScreenName(nameof(Resources.GoogleSheets_WriteRange_SheetName_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.GoogleSheets_WriteRange_SheetName_Description), typeof(Resources))]
        [IsRequired(true)]
        public string SheetName { get; set; } = Resources.GoogleSheets_DefaultSheetName;
        /// <summary>
        /// Starts from the same Resources default as the Cell input of ReadCell and WriteCell.
        /// </summary>
        [LocalizableScreenName(nameof(Resources.GoogleSheets_WriteRange_StartingCell_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.GoogleSheets_WriteRange_StartingCell_Description), typeof(Resources))]
        [IsRequired(true)]
        public string StartingCell { get; set; } = Resources.GoogleSheets_DefaultCell;
        /// <summary>
        /// Has no initializer, so it is null until set. The table object is passed straight through
        /// to the service.
        /// </summary>
        [LocalizableScreenName(nameof(Resources.GoogleSheets_WriteRange_DataTable_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.GoogleSheets_WriteRange_DataTable_Description), typeof(Resources))]
        [IsRequired(true)]
        public DataTable DataTable { get; set; }
        /// <summary>
        /// Defaults to true, matching WithHeaders on ReadRange.
        /// </summary>
        [LocalizableScreenName(nameof(Resources.GoogleSheets_WriteRange_AddHeaders_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.GoogleSheets_WriteRange_AddHeaders_Description), typeof(Resources))]
        public bool AddHeaders { get; set; } = true;
        public override void Execute(int? optionID)
        {
            Service.WriteRange(
                SheetName,
                StartingCell,
                DataTable,
                AddHeaders
            );
        }
    }
}
