using System.Data;
using System.IO.Abstractions;
using System.Xml.Linq;
using Activities.OpenOffice.Calc.Builder.Executors;
using Activities.OpenOffice.Calc.Builder.Executors.Methods;
using Activities.OpenOffice.Calc.Builder.Extensions;
using Activities.OpenOffice.Calc.Builder.Types;
using Activities.OpenOffice.Calc.Converters;
using Activities.OpenOffice.Calc.Properties;

namespace Activities.OpenOffice.Calc.Builder;

/// <summary>
/// Class for getting values from ODS files.
/// </summary>
public class CalcQueryBuilder
{
    /// <summary>
    /// FileSystem for tests and mocks.
    /// </summary>
    private readonly IFileSystem _fileSystem;

    /// <summary>
    /// Executors.
    /// </summary>
    private readonly List<IQueryExecutor> _executors = new();

    /// <summary>
    /// Initializes a new instance of the <see cref="CalcQueryBuilder"/> class.
    /// </summary>
    /// <param name="fileSystem">FileSystem for tests and mocks.</param>
    public CalcQueryBuilder(IFileSystem fileSystem)
    {
        _fileSystem = fileSystem ?? throw new ArgumentNullException(nameof(fileSystem));
    }

    /// <summary>
    /// Gets or sets document (xml document, file path).
    /// </summary>
    public CalcDocument? CalcDoc { get; set; }

    /// <summary>
    /// Get file and file path.
    /// </summary>
    /// <param name="filename">File path for getting archive.</param>
    /// <returns>Returns Query builder.</returns>
    public CalcQueryBuilder LoadFromFile(string filename)
    {
        // The stream is disposed when this method returns, but the content is fully loaded into an
        // XDocument first, so the builder holds no open file afterwards.
        using var file = GetZipFile(filename);
        CalcDoc = new CalcDocument { FilePath = filename, Document = GetContentXml(file) };

        return this;
    }

    /// <summary>
    /// Get values from xDocument.
    /// </summary>
    /// <param name="file">Xml document to get from.</param>
    /// <returns>Returns Query builder.</returns>
    public CalcQueryBuilder LoadFromXDoc(CalcDocument file)
    {
        // A new wrapper is created around the same XDocument instance, so later writes through
        // this builder change the caller's document too.
        CalcDoc = new CalcDocument { FilePath = file.FilePath, Document = file.Document };

        return this;
    }

    /// <summary>
    /// Get values from string xml.
    /// </summary>
    /// <param name="xmlString">xml document as string to get from.</param>
    /// <returns>Returns Query builder.</returns>
    public CalcQueryBuilder ParseFrom(string xmlString)
    {
        // No file path is set here, so SaveXDoc later writes nothing for documents created this
        // way.
        CalcDoc = new CalcDocument { Document = XDocument.Parse(xmlString) };

        return this;
    }

    /// <summary>
    /// Returns document.
    /// </summary>
    /// <returns>Returns Calc document.</returns>
    /// <exception cref="ArgumentException">Throw document not found exception.</exception>
    public CalcDocument GetCalcDocument()
    {
        return CalcDoc ?? throw new ArgumentException(null, nameof(CalcDoc));
    }

    /// <summary>
    /// Select sheet to get values from.
    /// </summary>
    /// <param name="sheetName">Sheet name what we need.</param>
    /// <returns>Query builder.</returns>
    /// <exception cref="ArgumentException">Exception get values from.</exception>
    public CalcQueryBuilder GetAllValues(string sheetName)
    {
        if (string.IsNullOrEmpty(sheetName))
        {
            throw new ArgumentException(Resources.SheetNameWasNull_Exception, nameof(sheetName));
        }

        _executors.Add(new GetValuesExecutor(sheetName));
        return this;
    }

    /// <summary>
    /// Execute queries.
    /// </summary>
    /// <returns>Calc cell.</returns>
    /// <exception cref="ArgumentException">Throw document not found exception.</exception>
    public List<CalcCell> GetListOfCells()
    {
        if (CalcDoc == null)
        {
            throw new ArgumentException(null, nameof(CalcDoc));
        }

        // A document parsed from a string or assigned without content has no root, so querying it
        // fails here rather than inside the executor.
        if (CalcDoc.Document?.Root == null)
        {
            throw new ArgumentException(null, nameof(CalcDoc.Document));
        }

        // Only the most recently added executor runs; earlier GetAllValues calls stay in the list
        // but are ignored, so the last chosen sheet wins.
        return _executors.Last().Execute(CalcDoc.Document.Root);
    }

    /// <summary>
    /// Execute queries and take range only.
    /// </summary>
    /// <param name="range">Range to get.</param>
    /// <returns>Need range.</returns>
    /// <exception cref="ArgumentException">Throw document not found exception.</exception>
    public List<CalcCell> GetRange(string range)
    {
        if (string.IsNullOrEmpty(range))
        {
            throw new ArgumentException();
        }

        var list = GetListOfCells();

        // An empty sheet yields an empty list instead of blank placeholder cells for the requested
        // range.
        if (list.Count > 0)
        {
            return GetRangeByString(list, range);
        }

        return new List<CalcCell>();
    }

    /// <summary>
    /// Execute queries and take cell by name only.
    /// </summary>
    /// <param name="cellName">Cell name to get.</param>
    /// <returns>Need cell.</returns>
    public CalcCell GetCellByName(string cellName)
    {
        var list = GetListOfCells();

        if (list.Count > 0)
        {
            return GetCellByString(list, cellName);
        }

        return new CalcCell();
    }

    /// <summary>
    /// Execute queries and take cell by numerator.
    /// </summary>
    /// <param name="rowNum">Row number to get.</param>
    /// <param name="colNum">Column number to get.</param>
    /// <returns>Need cell.</returns>
    public CalcCell GetCellByRowColumn(int rowNum, int colNum)
    {
        var list = GetListOfCells();

        if (list.Count > 0)
        {
            // Row and column arguments are 1-based, while stored cell indexes are 0-based; for
            // example, (1, 1) finds the cell with RowIndex 0 and ColumnIndex 0.
            return SearchCellInList(list, rowNum - 1, colNum - 1);
        }

        return new CalcCell();
    }

    /// <summary>
    /// Sets another range to current document.
    /// </summary>
    /// <param name="range">Range to set.</param>
    /// <param name="sheetName">Sheet name in which we should write.</param>
    /// <param name="startCellCoordinates">Coordinates of the first cell in range.</param>
    /// <returns>builder object.</returns>
    /// <exception cref="ArgumentException">Cases with parameters.</exception>
    public CalcQueryBuilder SetRangeAsDataTable(DataTable range, string sheetName, string startCellCoordinates)
    {
        if (range.Rows.Count == 0 || range.Columns.Count == 0)
        {
            throw new ArgumentException(null, nameof(range));
        }

        if (CalcDoc == null)
        {
            throw new ArgumentException(null, nameof(CalcDoc));
        }

        // Start coordinates come back 1-based; for example, a start cell at row 2, column 3 with a
        // 3x4 table needs rows up to 4 and columns up to 6 to exist.
        R1C1Converter.ToR1C1(startCellCoordinates, out var startRow, out var startCol);

        // Rows and cells must exist and have their repeats expanded before GetCell, because
        // GetCell indexes child elements directly, and a repeated element stands for several
        // cells.
        CalcDoc.Document?.CreateAdditionalRowsAndCells(
            startRow + range.Rows.Count - 1,
            startCol + range.Columns.Count - 1,
            sheetName);

        for (int row = 0; row < range.Rows.Count; row++)
        {
            if (range.Rows[row] != null)
            {
                // Each written cell becomes a text cell and the text of its first paragraph is
                // replaced.
                for (var col = 0; col < range.Rows[row].ItemArray.Length; col++)
                {
                    var stringValue = range.Rows[row].ItemArray[col]?.ToString();
                    // Null and DBNull-free null items are skipped, so those target cells keep
                    // their previous text.
                    if (stringValue != null)
                    {
                        var cell = CalcDoc.Document?.GetCell(row + startRow - 1, col + startCol - 1, sheetName);
                        cell?.ReplaceCellValueTypeToString();
                        if (cell != null && cell.HasElements)
                        {
                            if (cell.Elements().Where(x => x.Name.LocalName == "p").Count() > 0)
                            {
                                cell.Elements().Where(x => x.Name.LocalName == "p").First().Value = stringValue;
                            }
                        }
                    }
                }
            }
        }

        return this;
    }

    /// <summary>
    /// Sets another range to current document.
    /// </summary>
    /// <param name="range">Range to set.</param>
    /// <param name="sheet">Sheet name in which we should write.</param>
    /// <param name="startCell">Coordinates of the first cell in range.</param>
    /// <returns>builder object.</returns>
    /// <exception cref="ArgumentException">Cases with parameters.</exception>
    public CalcQueryBuilder SetRangeAsListCalcCell(IEnumerable<CalcCell> range, string sheet, string startCell)
    {
        if (!range.Any())
        {
            throw new ArgumentException(null, nameof(range));
        }

        if (CalcDoc == null)
        {
            throw new ArgumentException(null, nameof(CalcDoc));
        }

        R1C1Converter.ToR1C1(startCell, out var firstRow, out var firstCol);

        // Cell indexes in the list are 0-based offsets from the start cell; cells with null
        // indexes count as 0 here but throw below.
        var lastRow = range.Max(x => x.RowIndex) ?? 0;
        var lastCol = range.Max(x => x.ColumnIndex) ?? 0;

        // For example, start row 2 with a highest RowIndex of 3 writes to row 5, so at least 5
        // rows are ensured.
        CalcDoc.Document?.CreateAdditionalRowsAndCells(
            firstRow + lastRow,
            firstCol + lastCol,
            sheet);

        foreach (var cell in range)
        {
            if (cell == null
                || cell.ColumnIndex.HasValue == false
                || cell.RowIndex.HasValue == false)
            {
                throw new ArgumentException(null, nameof(cell));
            }

            // The 1-based start position is turned into a 0-based element index by subtracting one
            // after adding the cell offset.
            var currentCell = CalcDoc.Document?.GetCell(cell.RowIndex.Value + firstRow - 1, cell.ColumnIndex.Value + firstCol - 1, sheet);
            if (currentCell != null)
            {
                InitializeAndWriteCell(currentCell, cell);
            }
        }

        return this;
    }

    /// <summary>
    /// Set cell by name and sheet name.
    /// </summary>
    /// <param name="cellValue">Cell to set.</param>
    /// <param name="sheet">Sheet name to set cell into.</param>
    /// <param name="cellName">Cell name to set.</param>
    /// <returns>Builder object.</returns>
    /// <exception cref="ArgumentNullException">Null exception.</exception>
    public CalcQueryBuilder SetCell(CalcCell cellValue, string sheet, string cellName)
    {
        ArgumentNullException.ThrowIfNull(cellValue);
        ArgumentNullException.ThrowIfNull(CalcDoc);

        R1C1Converter.ToR1C1(cellName, out var rowNum, out var colNum);

        // Rows and cells up to the target are created or expanded first, so the 0-based lookup
        // below lands on a real element.
        CalcDoc.Document?.CreateAdditionalRowsAndCells(rowNum, colNum, sheet);

        var currentCell = CalcDoc.Document?.GetCell(rowNum - 1, colNum - 1, sheet);
        if (currentCell != null)
        {
            InitializeAndWriteCell(currentCell, cellValue);
        }

        return this;
    }

    /// <summary>
    /// Check is sheet with name exists in loaded document.
    /// </summary>
    /// <param name="sheetName">Sheet name to check existence.</param>
    /// <exception cref="ArgumentException">Argument exception if no sheet found.</exception>
    public void CheckSheetExistence(string sheetName)
    {
        if (CalcDoc != null && CalcDoc.Document != null)
        {
            if (CalcDoc.Document.IsDocumentHasSheet(sheetName) == false)
            {
                // The sheet name is passed as the parameter name of the exception, not as part of
                // its message.
                throw new ArgumentException(Resources.SheetNotFound_Exception, sheetName);
            }
        }
        else
        {
            throw new ArgumentException(null, nameof(CalcDoc));
        }
    }

    /// <summary>
    /// Saves builder's XDocument into the file.
    /// </summary>
    /// <returns>Builder.</returns>
    /// <exception cref="ArgumentException">File and document existence check.</exception>
    public CalcQueryBuilder SaveXDoc()
    {
        if (CalcDoc == null || CalcDoc.Document == null)
        {
            throw new ArgumentException(null, nameof(CalcDoc));
        }

        // Documents without a file path, such as those from ParseFrom, are kept in memory only and
        // nothing is written.
        if (string.IsNullOrEmpty(CalcDoc.FilePath) == false)
        {
            using var fileStream = GetZipFile(CalcDoc.FilePath);
            ChangeContentXml(fileStream, CalcDoc.Document);
        }

        return this;
    }

    /// <summary>
    /// Get file or open stream.
    /// </summary>
    /// <param name="inputFilePath">File name.</param>
    /// <returns>File stream to open.</returns>
    private FileSystemStream GetZipFile(string inputFilePath)
    {
        // FileMode.Open throws if the file does not exist; the same stream is used for reading and
        // for updating the archive.
        return _fileSystem.File.Open(inputFilePath, System.IO.FileMode.Open);
    }

    /// <summary>
    /// Gets content.xml from zip file.
    /// </summary>
    /// <param name="fileStream">ODS file as Stream.</param>
    /// <returns>Returns content.xml file as XDocument.</returns>
    /// <exception cref="InvalidOperationException">Invalid operation entry or file exception.</exception>
    private XDocument GetContentXml(System.IO.Stream fileStream)
    {
        try
        {
            using var archive = new System.IO.Compression.ZipArchive(fileStream);
            var contentFile = archive.GetEntry("content.xml")
                              ?? throw new InvalidOperationException(Resources.GetContentXml_EntryException);

            using (var stream = contentFile.Open())
            {
                return XDocument.Load(stream);
            }
        }
        catch (Exception e)
        {
            // Every failure, including a missing entry, is wrapped in the same exception type, so
            // callers see the entry message only as the inner exception.
            throw new InvalidOperationException(Resources.GetContentXml_FileException, e);
        }
    }

    /// <summary>
    /// Changes existing content-xml file of ODS with new one.
    /// Deletes the old one and writes the new one.
    /// </summary>
    /// <param name="fileStream">ODS file as stream.</param>
    /// <param name="docToSave">Document to save.</param>
    private void ChangeContentXml(
        System.IO.Stream fileStream,
        XDocument docToSave)
    {
        // Update mode needs a stream that can be read, written and seeked; leaveOpen is false, so
        // disposing the archive also closes the file stream.
        using var archive = new System.IO.Compression.ZipArchive(
            fileStream,
            System.IO.Compression.ZipArchiveMode.Update,
            false);
        var entryNode = archive.GetEntry("content.xml");
        if (entryNode != null)
        {
            // A ZIP archive can hold duplicate entry names, so the old entry is deleted before a
            // new one with the same name is created.
            entryNode.Delete();
        }

        using var stream = archive.CreateEntry("content.xml").Open();
        docToSave.Save(stream);
    }

    /// <summary>
    /// Gets range of cells from file.
    /// </summary>
    /// <param name="cells">List of cells to find from.</param>
    /// <param name="range">Range of cells we need.</param>
    /// <returns>List of cells.</returns>
    private List<CalcCell> GetRangeByString(List<CalcCell> cells, string range)
    {
        R1C1Converter.ToR1C1Range(range, out var upperRow, out var upperCol, out var lowerRow, out var lowerCol);
        var calcCells = new List<CalcCell>();

        for (int row = upperRow; row <= lowerRow; row++)
        {
            for (int col = upperCol; col <= lowerCol; col++)
            {
                calcCells.Add(SearchCellInList(cells, row - 1, col - 1));
            }
        }

        return calcCells;
    }

    /// <summary>
    /// Gets cell from file.
    /// </summary>
    /// <param name="cells">List of cells to find from.</param>
    /// <param name="cellName">Cell name.</param>
    /// <returns>Cell.</returns>
    private CalcCell GetCellByString(List<CalcCell> cells, string cellName)
    {
        if (string.IsNullOrEmpty(cellName))
        {
            throw new ArgumentException();
        }

        R1C1Converter.ToR1C1(cellName, out var rowNum, out var colNum);

        return SearchCellInList(cells, rowNum - 1, colNum - 1);
    }

    /// <summary>
    /// Searches cell in list of cells.
    /// </summary>
    /// <param name="cells">Cells to search in.</param>
    /// <param name="row">Row number.</param>
    /// <param name="col">Column number.</param>
    /// <returns>Cell.</returns>
    private CalcCell SearchCellInList(List<CalcCell> cells, int row, int col)
    {
        foreach (CalcCell cell in cells)
        {
            if (cell.ColumnIndex == col && cell.RowIndex == row)
            {
                return cell;
            }
        }

        // A missing cell is returned as an empty string cell at the requested 0-based position, so
        // range results always have one cell per position.
        return new CalcCell { RowIndex = row, ColumnIndex = col, Type = "string", StringValue = string.Empty };
    }

    private XElement InitializeAndWriteCell(XElement cellToChange, CalcCell sourceCellData)
    {
        // All attributes, including style and repeat counts, and all children are cleared so no
        // old type or value is left beside the new one.
        cellToChange.RemoveAttributes();
        cellToChange.RemoveNodes();

        // The type match ignores case; unknown or null types are written as strings, and null
        // values fall back to DateTime.MinValue, 0 or an empty string.
        cellToChange = sourceCellData.Type?.ToLower() switch
        {
                "date" => cellToChange.InitializeNodeDateValue((DateTime?) sourceCellData.GetValue() ?? DateTime.MinValue, sourceCellData.StringValue ?? string.Empty),
                "time" => cellToChange.InitializeNodeTimeValue((string?) sourceCellData.GetValue() ?? string.Empty, sourceCellData.StringValue ?? string.Empty),
                "currency" => cellToChange.InitializeNodeCurrencyValue((double?)sourceCellData.GetValue() ?? 0, sourceCellData.StringValue ?? string.Empty, sourceCellData.CurrencyValue ?? string.Empty),
                "percentage" => cellToChange.InitializeNodeProcentageValue((double?)sourceCellData.GetValue() ?? 0, sourceCellData.StringValue ?? string.Empty),
                "float" => cellToChange.InitializeNodeFloatValue((double?)sourceCellData.GetValue() ?? 0, sourceCellData.StringValue ?? string.Empty),
                _ => cellToChange.InitializeNodeStringValue(sourceCellData.StringValue ?? string.Empty),
        };
        return cellToChange;
    }
}
