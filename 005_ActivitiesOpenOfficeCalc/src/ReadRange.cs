/*
 * Reads either a given range or a whole sheet from a loaded CalcDocument and returns the cells
 * twice: as a list in ResultAsList and as a DataTable in ResultAsTable. Execute validates Document
 * and SheetName and loads the document into a new CalcQueryBuilder on the inherited file system.
 * It then checks the sheet, reads all values and narrows them to the range if one is given. The
 * table is always built from the list just produced, so both outputs describe the same cells.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO.Abstractions;

using Activities.OpenOffice.Calc.Builder;
using Activities.OpenOffice.Calc.Builder.Types;
using Activities.OpenOffice.Calc.Converters;
using Activities.OpenOffice.Calc.Properties;

using VALVINOR.Core.Attributes;

using static Activities.OpenOffice.Calc.Properties.Resources;

namespace Activities.OpenOffice.Calc {

    /// <summary>
    /// Activity to read a range from a sheet of a Calc file.
    /// </summary>
    [LocalizableScreenName(nameof(CalcReadRange_ScreenName), typeof(Resources))]
    [LocalizableDescription(nameof(CalcReadRange_Description), typeof(Resources))]
    [LocalizableRepresentation(nameof(CalcReadRange_Representation), typeof(Resources))]
    [PathIndex(71, 10, 30)]
    public class ReadRange : CalcActivityBase {

        /// <summary>
        /// The range to read. If empty, all cells of the sheet are read.
        /// </summary>
        [LocalizableScreenName(nameof(CalcReadRange_Range_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(CalcReadRange_Range_Description), typeof(Resources))]
        public string? Range { get; set; }

        /// <summary>
        /// List of cells of the requested range.
        /// </summary>
        [LocalizableScreenName(nameof(CalcReadRange_ResultAsList_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(CalcReadRange_ResultAsList_Description), typeof(Resources))]
        [IsOut(true, false)]
        public IEnumerable<CalcCell>? ResultAsList { get; set; }

        /// <summary>
        /// Data Table of the read range.
        /// </summary>
        [LocalizableScreenName(nameof(CalcReadRange_ResultAsTable_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(CalcReadRange_ResultAsTable_Description), typeof(Resources))]
        [IsOut(true, false)]
        public DataTable? ResultAsTable { get; set; }

        /// <summary>
        /// Chains to the file-system constructor so that reads go to the real disk.
        /// </summary>
        public ReadRange() : this(new FileSystem()) { }

        /// <summary>
        /// The name of the sheet from which the range is read.
        /// </summary>
        [LocalizableScreenName(nameof(CalcReadCell_SheetName_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(CalcReadCell_SheetName_Description), typeof(Resources))]
        [IsRequired(true)]
        public string? SheetName { get; set; } = Resources.Calc_Sample_SheetName;

        public ReadRange(IFileSystem fileSystem) : base(fileSystem) {
        }

        /// <summary>
        /// optionID is ignored; Range alone decides the shape of the read.
        /// </summary>
        public override void Execute(int? optionID) {
            if (Document is null) {
                throw new ArgumentNullException(nameof(Document), Resources.DocumentWasNull_Exception);
            }

            if (SheetName is null) {
                throw new ArgumentNullException(nameof(SheetName), Resources.SheetNameWasNull_Exception);
            }

            // Null and empty Range both mean the whole sheet, so with Range = "" every cell of
            // SheetName is listed.
            if (string.IsNullOrEmpty(Range)) {
                var builder = new CalcQueryBuilder(FileSystem)
                    .LoadFromXDoc(Document);
                builder.CheckSheetExistence(SheetName);

                ResultAsList = builder
                    .GetAllValues(SheetName)
                    .GetListOfCells();
            }
            else {
                var builder = new CalcQueryBuilder(FileSystem)
                    .LoadFromXDoc(Document);
                builder.CheckSheetExistence(SheetName);

                // A non-empty Range string is passed unchanged to GetRange, and its format is not
                // checked here.
                ResultAsList = builder
                    .GetAllValues(SheetName)
                    .GetRange(Range);
            }

            // Runs after either branch, so ResultAsTable is rebuilt from the list on each call and
            // always matches it.
            ResultAsTable = CalcToTableConverter.ConvertCalcListToDataTable(ResultAsList);
        }
    }
}
