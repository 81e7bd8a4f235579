// Stands in for Excel's Application, Workbooks and Workbook COM objects: workbooks are ClosedXML
// workbooks kept in memory and written to their file on Save/SaveAs/Close(SaveChanges: true).
// VBA macros (Application.Run, VBProject) and PDF export need Excel itself and throw COMException.
using System.Collections;
using System.Runtime.InteropServices;
using ClosedXML.Excel;

namespace Microsoft.Office.Interop.Excel
{
    public class Application
    {
        public Application() => Workbooks = new Workbooks(this);

        public bool Visible { get; set; }
        public bool DisplayAlerts { get; set; } = true;
        public Workbooks Workbooks { get; }
        public Workbook ActiveWorkbook { get; internal set; }
        public Worksheet ActiveSheet => ActiveWorkbook?.ActiveSheet;
        public Sheets Worksheets => ActiveWorkbook.Worksheets;
        public Range Selection { get; internal set; }

        /// <summary> Excel runs a VBA macro here; without Excel there is nothing that can run it. </summary>
        public object Run(object Macro, params object[] Args) =>
            throw new COMException($"Cannot run the macro '{Macro}'. VBA macros need Microsoft Excel.", unchecked((int)0x800A03EC));

        public void Quit()
        {
            while (Workbooks.Count > 0)
                Workbooks[1].Close(false);
        }
    }

    public class Workbooks : IEnumerable
    {
        private readonly List<Workbook> _books = new();
        private readonly Application _application;

        internal Workbooks(Application application) => _application = application;

        public int Count => _books.Count;

        public Workbook this[object Index] => Index is string name
            ? _books.FirstOrDefault(b => b.Name == name) ?? throw Workbook.BadIndex()
            : Convert.ToInt32(Index) is var i && i >= 1 && i <= _books.Count ? _books[i - 1] : throw Workbook.BadIndex();

        public Workbook Open(string Filename, object UpdateLinks = null, object ReadOnly = null, object Format = null, object Password = null)
        {
            if (!File.Exists(Filename))
                throw new COMException($"Sorry, we couldn't find {Filename}.", unchecked((int)0x800A03EC));
            // ClosedXML reads parts of the source package again when saving, so it keeps a copy in memory.
            var book = new XLWorkbook(new MemoryStream(File.ReadAllBytes(Filename)));
            return Register(new Workbook(_application, book, Path.GetFullPath(Filename), ReadOnly is true));
        }

        public Workbook Add(object Template = null)
        {
            var book = new XLWorkbook();
            book.AddWorksheet("Sheet1");
            return Register(new Workbook(_application, book, null, false) { Name = $"Book{_books.Count + 1}" });
        }

        private Workbook Register(Workbook workbook)
        {
            _books.Add(workbook);
            _application.ActiveWorkbook = workbook;
            return workbook;
        }

        internal void Remove(Workbook workbook)
        {
            _books.Remove(workbook);
            if (_application.ActiveWorkbook == workbook)
                _application.ActiveWorkbook = _books.LastOrDefault();
        }

        public IEnumerator GetEnumerator() => _books.GetEnumerator();
    }

    public class Workbook
    {
        internal XLWorkbook Book { get; }
        private Worksheet _active;

        internal Workbook(Application application, XLWorkbook book, string fullName, bool readOnly)
        {
            Application = application;
            Book = book;
            FullName = fullName;
            Name = fullName == null ? null : Path.GetFileName(fullName);
            ReadOnly = readOnly;
            Worksheets = new Sheets(this);
        }

        public Application Application { get; }
        public string FullName { get; private set; }
        public string Name { get; internal set; }
        public bool ReadOnly { get; }
        public Sheets Worksheets { get; }
        public Sheets Sheets => Worksheets;
        public Names Names => new(this);

        public Worksheet ActiveSheet
        {
            get => _active != null && _active.Sheet.Workbook == Book && Book.Worksheets.Contains(_active.Name) ? _active : Worksheets[1];
            internal set => _active = value;
        }

        public void Save() => SaveAs(FullName);

        /// <summary> A name without a workbook extension gets the one of FileFormat, as Excel does; ClosedXML writes only .xlsx/.xlsm. </summary>
        public void SaveAs(object Filename, object FileFormat = null, object Password = null, object WriteResPassword = null,
            object ReadOnlyRecommended = null, object CreateBackup = null, XlSaveAsAccessMode AccessMode = XlSaveAsAccessMode.xlNoChange)
        {
            var path = Path.GetFullPath(Convert.ToString(Filename));
            var format = FileFormat == null ? (int)XlFileFormat.xlOpenXMLWorkbook : Convert.ToInt32(FileFormat);
            if (Path.GetExtension(path).ToLowerInvariant() is not (".xlsx" or ".xlsm" or ".xltx" or ".xltm"))
                path += format switch
                {
                    (int)XlFileFormat.xlOpenXMLWorkbook => ".xlsx",
                    (int)XlFileFormat.xlOpenXMLWorkbookMacroEnabled => ".xlsm",
                    _ => throw new COMException($"File format {FileFormat} needs Microsoft Excel.", unchecked((int)0x800A03EC)),
                };
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            Book.SaveAs(path);
            FullName = path;
            Name = Path.GetFileName(path);
        }

        /// <summary> PDF/XPS output is rendered by Excel; no served library lays out a sheet for print. </summary>
        public void ExportAsFixedFormat(XlFixedFormatType Type, object Filename = null) =>
            throw new COMException($"Export as {Type} needs Microsoft Excel.", unchecked((int)0x800A03EC));

        public void Close(object SaveChanges = null, object Filename = null)
        {
            if (SaveChanges is true && !ReadOnly)
                Save();
            Application.Workbooks.Remove(this);
            Book.Dispose();
        }

        public PivotCaches PivotCaches() => new(this);

        public Microsoft.Vbe.Interop.VBProject VBProject { get; } = new();

        /// <summary> DISP_E_BADINDEX, what Excel answers for a sheet or book that is not there. </summary>
        internal static COMException BadIndex() => new("Invalid index. (Exception from HRESULT: 0x8002000B (DISP_E_BADINDEX))", unchecked((int)0x8002000B));
    }

    public class Sheets : IEnumerable
    {
        private readonly Workbook _workbook;

        internal Sheets(Workbook workbook) => _workbook = workbook;

        public int Count => _workbook.Book.Worksheets.Count;

        public Worksheet this[object Index] => Index is string name
            ? (_workbook.Book.TryGetWorksheet(name, out var ws) ? new Worksheet(_workbook, ws) : throw Workbook.BadIndex())
            : Convert.ToInt32(Index) is var i && i >= 1 && i <= Count ? new Worksheet(_workbook, _workbook.Book.Worksheet(i)) : throw Workbook.BadIndex();

        /// <summary> Adds a sheet named like Excel's SheetN, before Before or after After (default: before the active sheet). </summary>
        public Worksheet Add(object Before = null, object After = null, object Count = null, object Type = null)
        {
            var n = this.Count + 1;
            while (_workbook.Book.Worksheets.Contains("Sheet" + n)) n++;
            var position = After is Worksheet after ? after.Index + 1 : Before is Worksheet before ? before.Index : _workbook.ActiveSheet.Index;
            var sheet = new Worksheet(_workbook, _workbook.Book.Worksheets.Add("Sheet" + n, position));
            _workbook.ActiveSheet = sheet;
            return sheet;
        }

        public IEnumerator GetEnumerator() => _workbook.Book.Worksheets.Select(ws => new Worksheet(_workbook, ws)).ToList().GetEnumerator();
    }
}
