/*
 * Reads a single cell from a named sheet of an already loaded CalcDocument and stores it in
 * Result. The option passed to Execute decides whether the cell is picked by its name, such as A1,
 * or by row and column numbers. Each run checks Document and SheetName and loads the document into
 * a new CalcQueryBuilder on the inherited file system. It then calls CheckSheetExistence, reads
 * all values of the sheet and picks one cell from them. GetRepresentation supplies the display
 * text for each option.
 */
using System;
using System.IO.Abstractions;

using Activities.OpenOffice.Calc.Builder;
using Activities.OpenOffice.Calc.Builder.Types;
using Activities.OpenOffice.Calc.Properties;

using VALVINOR.Core.Attributes;

using static Activities.OpenOffice.Calc.Properties.Resources;

namespace Activities.OpenOffice.Calc {

    /// <summary>
    ///  Activity to read a cell value from a sheet of a Calc file.
    /// </summary>
    [LocalizableScreenName(nameof(CalcReadCell_ScreenName), typeof(Resources))]
    [LocalizableDescription(nameof(CalcReadCell_Description), typeof(Resources))]
    [LocalizableOptionList(typeof(Resources), nameof(CalcReadCell_Option0), nameof(CalcReadCell_Option1))]
    [LocalizableOptionsDescriptions(typeof(Resources), nameof(CalcReadCell_Option0_Description), nameof(CalcReadCell_Option1_Description))]
    [PathIndex(71, 10, 20)]
    public class ReadCell : CalcActivityBase {

        /// <summary>
        /// The cell with the given value read from the table.
        /// </summary>
        [LocalizableScreenName(nameof(CalcReadCell_Result_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(CalcReadCell_Result_Description), typeof(Resources))]
        [IsOut(true, false)]
        public CalcCell? Result { get; set; }

        /// <summary>
        /// Chains to the file-system constructor with a FileSystem on the real disk.
        /// </summary>
        public ReadCell() : this(new FileSystem()) { }

        /// <summary>
        /// The name of the sheet from which the cell is read.
        /// </summary>
        [LocalizableScreenName(nameof(CalcReadCell_SheetName_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(CalcReadCell_SheetName_Description), typeof(Resources))]
        public string? SheetName { get; set; } = Resources.Calc_Sample_SheetName;

        /// <summary>
        /// The cell name, in standard format (row name, column name). Example of valid name: A1, BA1
        /// </summary>
        [LocalizableScreenName(nameof(CalcReadCell_Cell_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(CalcReadCell_Cell_Description), typeof(Resources))]
        [IsRequired(true)]
        [Options(0)]
        public string? Cell { get; set; } = "A1";

        /// <summary>
        /// The row number to read value from.
        /// </summary>
        [LocalizableScreenName(nameof(CalcReadCell_RowNumber_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(CalcReadCell_RowNumber_Description), typeof(Resources))]
        [IsRequired(true)]
        [Options(1)]
        public int RowNumber { get; set; } = 1;

        /// <summary>
        /// The column number to read value from.
        /// </summary>
        [LocalizableScreenName(nameof(CalcReadCell_ColNumber_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(CalcReadCell_ColNumber_Description), typeof(Resources))]
        [IsRequired(true)]
        [Options(1)]
        public int ColNumber { get; set; } = 1;

        public ReadCell(IFileSystem fileSystem) : base(fileSystem) { }

        /// <summary>
        /// Document and SheetName are checked for every option. Cell matters only for option 0, so
        /// it is checked inside that branch.
        /// </summary>
        public override void Execute(int? optionID) {
            if (Document is null) {
                throw new ArgumentNullException(nameof(Document), Resources.DocumentWasNull_Exception);
            }

            if (SheetName is null) {
                throw new ArgumentNullException(nameof(SheetName), Resources.SheetNameWasNull_Exception);
            }

            switch (optionID) {
                // Option 0 addresses the cell by name, for example Cell = "B3"; RowNumber and
                // ColNumber are ignored.
                case 0:
                    if (Cell is null) {
                        throw new ArgumentNullException(nameof(Cell), Resources.CellNameWasNull_Exception);
                    }

                    var builder1 = new CalcQueryBuilder(FileSystem)
                        .LoadFromXDoc(Document);
                    // The sheet check runs on the loaded builder before the sheet's values are
                    // requested, and its result is not used here.
                    builder1.CheckSheetExistence(SheetName);

                    Result = builder1
                        .GetAllValues(SheetName)
                        .GetCellByName(Cell);
                    break;

                // Every optionID other than 0 lands here, including 1 and null, so the row and
                // column numbers are used; Cell is neither checked nor read on this path.
                default:
                    var builder2 = new CalcQueryBuilder(FileSystem)
                        .LoadFromXDoc(Document);
                    builder2.CheckSheetExistence(SheetName);

                    Result = builder2
                        .GetAllValues(SheetName)
                        .GetCellByRowColumn(RowNumber, ColNumber);
                    break;
            }
        }

        /// <summary>
        /// Options 0 and 1 map to their resource texts. Null or any other value yields an empty
        /// string, even though Execute treats those values like option 1.
        /// </summary>
        public override string GetRepresentation(int? optionID)
            => optionID switch {
                0 => Resources.CalcReadCell_Option0_Representation,
                1 => Resources.CalcReadCell_Option1_Representation,
                _ => string.Empty,
            };
    }
}
