using System;
using System.Runtime.Versioning;

namespace Activities.CommonExcel
{
    public partial class CommonExcelWorkbook
    {
        /// <summary>
        /// Wraps a workbook already open in the desktop application; PathToBook is its file.
        /// </summary>
        [SupportedOSPlatform("windows")]
        public CommonExcelWorkbook(SerializableApplication application)
        {
            _workbookInterop = application;
            PathToBook = application.Application.ActiveWorkbook.FullName;
            // Kept so that a later switch back from NPOI reopens the book the same way.
            _isVisible = application.Application.Visible;
            _isReadOnly = application.Application.ActiveWorkbook.ReadOnly;
        }

        /// <summary>
        /// Switching to the desktop application writes the NPOI workbook to disk first, so Excel
        /// opens the current content; the book is opened hidden and writable.
        /// </summary>
        [SupportedOSPlatform("windows")]
        public SerializableApplication GetInteropWorkbook()
        {
            if (_workbookInterop != null)
            {
                return _workbookInterop;
            }

            if (_workbookNPOI != null)
            {
                ExcelHelper.NPOIClose(_workbookNPOI, PathToBook);
                _workbookNPOI = null;
            }

            _workbookInterop = new SerializableApplication(ExcelHelper.InteropOpenExcel(_isVisible, PathToBook, _isReadOnly, _password));
            return _workbookInterop;
        }
    }
}
