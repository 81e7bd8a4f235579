/*
 * Writes one cell into a named sheet of a loaded CalcDocument. With option 0 the cell is built
 * from a typed string through GenerateCalcCell; with option 1 the ready CalcCell in CellValue is
 * written as is. Execute validates all inputs first, then loads the document into a new
 * CalcQueryBuilder, checks the sheet and calls SetCell with the cell, sheet name and cell name.
 * Option 0 overwrites CellValue, so the generated cell stays visible on the activity after the
 * run.
 */
using System;
using System.Globalization;
using System.IO.Abstractions;

using Activities.OpenOffice.Calc.Builder;
using Activities.OpenOffice.Calc.Builder.Types;
using Activities.OpenOffice.Calc.Properties;

using VALVINOR.Core.Attributes;

using static Activities.OpenOffice.Calc.Properties.Resources;

namespace Activities.OpenOffice.Calc {
    /// <summary>
    /// Activity to write a value of a cell.
    /// </summary>
    [LocalizableScreenName(nameof(WriteCell_ScreenName), typeof(Resources))]
    [LocalizableDescription(nameof(WriteCell_Description), typeof(Resources))]
    [LocalizableOptionList(typeof(Resources), nameof(WriteCell_Option0), nameof(WriteCell_Option1))]
    [PathIndex(71, 10, 40)]
    public class WriteCell : CalcActivityBase {

        /// <summary>
        /// The type of cell to write. The string value is converted to the desired type - float, datetime or string.
        /// </summary>
        [LocalizableScreenName(nameof(WriteCell_TypeOfCell_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(WriteCell_TypeOfCell_Description), typeof(Resources))]
        [Options(0)]
        [IsRequired(true)]
        public CalcCellType TypeOfCell { get; set; }

        /// <summary>
        ///  Cell values as string.
        /// </summary>
        [LocalizableScreenName(nameof(WriteCell_Value_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(WriteCell_Value_Description), typeof(Resources))]
        [Options(0)]
        [IsRequired(true)]
        public string? Value { get; set; }

        /// <summary>
        ///  Resulting Cell.
        /// </summary>
        [LocalizableScreenName(nameof(WriteCell_CellValue_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(WriteCell_CellValue_Description), typeof(Resources))]
        [Options(1)]
        [IsRequired(true)]
        public CalcCell? CellValue { get; set; }

        /// <summary>
        /// The default constructor targets the real disk through the file-system constructor.
        /// </summary>
        public WriteCell() : this(new FileSystem()) { }

        /// <summary>
        /// The name of the sheet to which the cell is written.
        /// </summary>
        [LocalizableScreenName(nameof(WriteRange_SheetName_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(WriteRange_SheetName_Description), typeof(Resources))]
        [IsRequired(true)]
        public string? SheetName { get; set; } = Resources.Calc_Sample_SheetName;

        /// <summary>
        /// The cell name, in standard format (row name, column name). Example of valid name: A1, BA1
        /// </summary>
        [LocalizableScreenName(nameof(WriteCell_CellName_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(WriteCell_CellName_Description), typeof(Resources))]
        [IsRequired(true)]
        public string? CellName { get; set; } = "A1";

        public WriteCell(IFileSystem fileSystem) : base(fileSystem) {
        }

        /// <summary>
        /// Every check and the option switch run before the document is loaded, so a missing input
        /// or an unknown option throws without ever calling SetCell.
        /// </summary>
        public override void Execute(int? optionID) {
            if (Document is null) {
                throw new ArgumentNullException(nameof(Document), Resources.DocumentWasNull_Exception);
            }

            if (SheetName is null) {
                throw new ArgumentNullException(nameof(SheetName), Resources.SheetNameWasNull_Exception);
            }

            if (CellName is null) {
                throw new ArgumentNullException(nameof(CellName), Resources.CellNameWasNull_Exception);
            }

            switch (optionID) {
                case 0:
                    // An empty string is rejected here just like null, so option 0 always passes
                    // GenerateCalcCell a non-empty value.
                    if (string.IsNullOrEmpty(Value)) {
                        throw new ArgumentNullException(nameof(Value), Resources.CellValueWasNull_Exception);
                    }
                    CellValue = GenerateCalcCell(TypeOfCell, Value);
                    break;

                case 1:
                    // Option 1 writes CellValue exactly as supplied, and TypeOfCell and Value are
                    // ignored.
                    if (CellValue is null) {
                        throw new ArgumentNullException(nameof(CellValue), Resources.CellValueWasNull_Exception);
                    }
                    break;

                // Unlike in ReadCell, a null or unknown optionID is an error here rather than a
                // fallback to option 1.
                default:
                    throw new ArgumentOutOfRangeException(nameof(optionID));
            }

            var builder = new CalcQueryBuilder(FileSystem)
                .LoadFromXDoc(Document);
            builder.CheckSheetExistence(SheetName);

            // CellValue is non-null by this point: option 0 has just assigned it and option 1 has
            // checked it.
            builder.SetCell(CellValue, SheetName, CellName);
        }

        /// <summary>
        /// Builds a typed cell whose StringValue always keeps the input text, while Value holds the
        /// parsed result, or the type's default when parsing fails or the text is empty. Float
        /// parsing uses NumberStyles.Number with the invariant culture, so "1,234.5" gives 1234.5,
        /// and "abc" gives 0 with StringValue "abc". DateTime parsing uses the current culture and
        /// falls back to DateTime.MinValue. Any other CalcCellType becomes a string cell that holds
        /// the text unchanged.
        /// </summary>
        public CalcCell GenerateCalcCell(CalcCellType calcCellType, string value) {
            return calcCellType switch {
                CalcCellType.Float => new CalcCell<double>() {
                    Type = "float",
                    Value = !string.IsNullOrEmpty(value) && double.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out var d) ? d : default,
                    StringValue = value,
                },
                CalcCellType.DateTime => new CalcCell<DateTime>() {
                    Type = "date",
                    Value = !string.IsNullOrEmpty(value) && DateTime.TryParse(value, out var d) ? d : default,
                    StringValue = value,
                },
                _ => new CalcCell<string>() {
                    Type = "string",
                    Value = value,
                    StringValue = value,
                },
            };
        }

        /// <summary>
        /// Options 0 and 1 map to their resource texts, and any other value, including null, gives
        /// an empty string.
        /// </summary>
        public override string GetRepresentation(int? optionID)
            => optionID switch {
                0 => Resources.WriteCell_Option0_Representation,
                1 => Resources.WriteCell_Option1_Representation,
                _ => string.Empty,
            };
    }
}
