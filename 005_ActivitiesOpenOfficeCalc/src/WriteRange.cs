/*
 * Writes a block of values into a named sheet of a loaded CalcDocument, starting at StartCell.
 * Option 0 takes the values from a DataTable in Range, and any other option takes them from a list
 * of CalcCell in ListRange. Execute checks Document, SheetName and StartCell for every option and
 * the chosen source inside its branch. It then loads the document into a new CalcQueryBuilder on
 * the inherited file system, checks the sheet and hands over the data together with the sheet name
 * and start cell.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO.Abstractions;

using Activities.OpenOffice.Calc.Builder;
using Activities.OpenOffice.Calc.Builder.Types;
using Activities.OpenOffice.Calc.Properties;

using VALVINOR.Core.Attributes;

using static Activities.OpenOffice.Calc.Properties.Resources;

namespace Activities.OpenOffice.Calc {

    /// <summary>
    /// Activity to  to write a range.
    /// </summary>
    [LocalizableScreenName(nameof(WriteRange_ScreenName), typeof(Resources))]
    [LocalizableDescription(nameof(WriteRange_Description), typeof(Resources))]
    [LocalizableOptionList(typeof(Resources), nameof(WriteRange_Option0), nameof(WriteRange_Option1))]
    [PathIndex(71, 10, 50)]
    public class WriteRange : CalcActivityBase {

        /// <summary>
        /// The data table to write.
        /// </summary>
        [LocalizableScreenName(nameof(WriteRange_Range_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(WriteRange_Range_Description), typeof(Resources))]
        [Options(0)]
        [IsRequired(true)]
        public DataTable? Range { get; set; }

        /// <summary>
        /// A collection of CalcCell.
        /// </summary>
        [LocalizableScreenName(nameof(WriteRange_ListRange_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(WriteRange_ListRange_Description), typeof(Resources))]
        [Options(1)]
        [IsRequired(true)]
        public IEnumerable<CalcCell>? ListRange { get; set; }

        /// <summary>
        /// Uses the real disk by default, through the file-system constructor.
        /// </summary>
        public WriteRange() : this(new FileSystem()) { }

        /// <summary>
        /// The name of the sheet to which the range is written.
        /// </summary>
        [LocalizableScreenName(nameof(WriteRange_SheetName_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(WriteRange_SheetName_Description), typeof(Resources))]
        [IsRequired(true)]
        public string? SheetName { get; set; } = Resources.Calc_Sample_SheetName;

        /// <summary>
        /// Starting point of the range, from this point values are written vertically/horizontally.
        /// </summary>
        [LocalizableScreenName(nameof(WriteRange_Cell_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(WriteRange_Cell_Description), typeof(Resources))]
        [IsRequired(true)]
        public string? StartCell { get; set; } = "A1";

        public WriteRange(IFileSystem fileSystem) : base(fileSystem) {
        }

        /// <summary>
        /// All input checks come before any builder is made, so a null input throws with nothing
        /// written.
        /// </summary>
        public override void Execute(int? optionID) {
            if (Document is null) {
                throw new ArgumentNullException(nameof(Document), Resources.DocumentWasNull_Exception);
            }

            if (SheetName is null) {
                throw new ArgumentNullException(nameof(SheetName), Resources.SheetNameWasNull_Exception);
            }

            if (StartCell is null) {
                throw new ArgumentNullException(nameof(StartCell), Resources.StartCellWasNull_Exception);
            }

            switch (optionID) {
                case 0:
                    // Only the source for the chosen option is required, so ListRange is ignored
                    // on this path.
                    if (Range is null) {
                        throw new ArgumentNullException(nameof(Range), Resources.RangeWasNull_Exception);
                    }

                    var builder1 = new CalcQueryBuilder(FileSystem)
                        .LoadFromXDoc(Document);
                    builder1.CheckSheetExistence(SheetName);
                    // StartCell is passed as given, and its format is not checked here.
                    builder1.SetRangeAsDataTable(Range, SheetName, StartCell);
                    break;

                // Every optionID other than 0 lands here, including 1 and null, so the list path
                // is the fallback and Range is ignored.
                default:
                    if (ListRange is null) {
                        throw new ArgumentNullException(nameof(ListRange), Resources.RangeWasNull_Exception);
                    }

                    var builder2 = new CalcQueryBuilder(FileSystem)
                        .LoadFromXDoc(Document);
                    builder2.CheckSheetExistence(SheetName);
                    builder2.SetRangeAsListCalcCell(ListRange, SheetName, StartCell);
                    break;
            }
        }

        /// <summary>
        /// Options 0 and 1 map to their resource texts. Null and other values give an empty string,
        /// although Execute treats them as option 1.
        /// </summary>
        public override string GetRepresentation(int? optionID)
            => optionID switch {
                0 => Resources.WriteRange_Option0_Representation,
                1 => Resources.WriteRange_Option1_Representation,
                _ => string.Empty,
            };
    }
}
