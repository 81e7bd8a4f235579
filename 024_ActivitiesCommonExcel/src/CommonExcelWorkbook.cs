/*
 * Wraps one workbook that is backed either by an in-memory NPOI workbook or by a running Excel COM
 * application, reached through SerializableApplication. Asking for the NPOI view when none is
 * cached first closes any open Excel application and then loads the file at PathToBook.
 * CloseWorkbook and Dispose close the Excel side, then write the NPOI workbook back to PathToBook.
 * The _isProgrammaticClossing flag is raised only while this class itself is closing Excel.
 */
using System;
using ExcelMicrosoftApp = Microsoft.Office.Interop.Excel.Application;
using NpoiIWorkbook = NPOI.SS.UserModel.IWorkbook;

namespace Activities.CommonExcel
{
    [Serializable]
    public partial class CommonExcelWorkbook : IDisposable
    {
        private NpoiIWorkbook? _workbookNPOI;
        private SerializableApplication? _workbookInterop;
        private bool _isReadOnly;
        private bool _isVisible;
        private string _password = string.Empty;
        private bool _isProgrammaticClossing;

        /// <summary>
        /// Path-only construction opens nothing; the file is first loaded when GetNpoiWorkbook is
        /// called, and NeedSaveAfterWork is set to true.
        /// </summary>
        public CommonExcelWorkbook(string pathToBook)
        {
            NeedSaveAfterWork = true;
            PathToBook = pathToBook;
        }

        /// <summary>
        /// Same as the three-argument constructor with needsaveAfterWork set to false.
        /// </summary>
        public CommonExcelWorkbook(NpoiIWorkbook? workbookNPOI, string pathToWorkbook) : this(workbookNPOI, pathToWorkbook, false) { }

        public CommonExcelWorkbook(NpoiIWorkbook? workbookNPOI, string pathToWorkbook, bool needsaveAfterWork)
        {
            _workbookNPOI = workbookNPOI;
            NeedSaveAfterWork = needsaveAfterWork;
            PathToBook = pathToWorkbook;
        }

        public bool NeedSaveAfterWork { get; private set; }
        public string PathToBook { get; private set; }

        
        /// <summary>
        /// Returns the cached NPOI workbook if there is one. Otherwise it closes any Excel
        /// application (InteropClose saves its non-read-only workbooks), and only then loads
        /// PathToBook. With withCreate false a missing file throws; with true a new empty xlsx
        /// workbook is made in memory.
        /// </summary>
        public NpoiIWorkbook? GetNpoiWorkbook(bool withCreate = false) 
        {
            if (_workbookNPOI != null) 
            {
                return _workbookNPOI;
            }

            if (_workbookInterop != null)
            {
                // The flag marks this close as started by this class, and is reset once the close
                // returns.
                _isProgrammaticClossing = true;
                ExcelHelper.InteropClose(_workbookInterop);
                _workbookInterop = null;
                _isProgrammaticClossing = false;
            }

            _workbookNPOI = ExcelHelper.NPOIOpenExcel(PathToBook, withCreate);
            return _workbookNPOI;
        }

        public void CloseWorkbook()
        {
            // The COM side is closed first. Then the NPOI workbook is written over PathToBook and
            // closed. Both fields are cleared, so a second call, for example Dispose after
            // CloseWorkbook, does nothing.
            if (_workbookInterop != null) 
            {
                CloseInteropWorkbook();
            }
            if (_workbookNPOI != null) 
            {
                ExcelHelper.NPOIClose(_workbookNPOI, PathToBook);
                _workbookNPOI = null;
            }
        }

        public void CloseInteropWorkbook()
        {
            if (_workbookInterop != null)
            {
                _isProgrammaticClossing = true;
                // The finally block clears the reference and resets the flag even if closing Excel
                // throws, so a later call does not try to close the same application again.
                try
                {
                    ExcelHelper.InteropClose(_workbookInterop);
                }
                finally
                {
                    _workbookInterop = null;
                    _isProgrammaticClossing = false;
                }
            }
        }

        public void Dispose()
        {
            CloseWorkbook();
        }

        /// <summary>
        /// Lets a plain path string be assigned where a workbook is expected; the result loads
        /// lazily, as with the path constructor.
        /// </summary>
        public static implicit operator CommonExcelWorkbook(string path) => new CommonExcelWorkbook(path);

        /// <summary>
        /// Conversion from the COM wrapper, limited to Windows like SerializableApplication itself.
        /// </summary>
        [System.Runtime.Versioning.SupportedOSPlatform("windows")]
        public static implicit operator CommonExcelWorkbook(SerializableApplication seriazableApplication) => new CommonExcelWorkbook(seriazableApplication);
    }
}
