/*
 * Low-level open and close routines for the two workbook backends. The Interop pair starts its own
 * Excel process and opens or creates the file in it. Its close saves and closes every workbook,
 * quits Excel and releases the COM references. The NPOI pair reads a file fully into memory and
 * later writes the whole workbook back over the path. CommonExcelWorkbook and OpenWorkbook call
 * each open and later the matching close.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using ExcelMicrosoft = Microsoft.Office.Interop.Excel;
using System.Runtime.Versioning;
using NpoiIWorkbook = NPOI.SS.UserModel.IWorkbook;
using NPOI.XSSF.UserModel;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;

namespace Activities.CommonExcel
{
    internal static class ExcelHelper
    {
        internal static ExcelMicrosoft.Application InteropOpenExcel(bool visible, string pathToFile, bool readOnly, string password)
        {
            FileInfo fi = new FileInfo(pathToFile);

            ExcelMicrosoft.Application excel = new ExcelMicrosoft.Application();
            try
            {
                excel.Visible = visible;
                // Alerts are switched off so that Excel dialogs do not stop the unattended
                // process.
                excel.DisplayAlerts = false;
                if (File.Exists(fi.FullName))
                {
                    excel.Workbooks.Open(fi.FullName, ReadOnly: readOnly, Password: password);
                }
                else
                {
                    // For a missing file a blank workbook is added and saved under the target path
                    // at once, so the file exists on disk after opening.
                    excel.Workbooks.Add();
                    excel.Workbooks[1].SaveAs(fi.FullName);
                }
            }
            catch
            {
                // On any failure the new Excel process is quit and its COM reference released
                // before rethrowing, so no orphan instance stays running. The bare throw keeps the
                // original exception.
                try
                {
                    excel.Quit();
                }
                finally
                {
                    Marshal.ReleaseComObject(excel);
                }
                throw;
            }
            return excel;
        }

        [SupportedOSPlatform("windows")]
        internal static void InteropClose(SerializableApplication excel, bool isProgrammatic = true)
        {
            try
            {
                if (isProgrammatic) 
                {
                    // Index 1 is always used because closing removes the workbook from the
                    // collection; the loop stops when Count reaches zero.
                    while (excel.Application.Workbooks.Count > 0)
                    {
                        ExcelMicrosoft.Workbook workbook = excel.Application.Workbooks[1];
                        try
                        {
                            workbook.Close(SaveChanges: !workbook.ReadOnly);
                        }
                        finally
                        {
                            if (Marshal.IsComObject(workbook))
                            {
                                // ReleaseComObject returns the remaining reference count, so
                                // looping until it reaches zero drops every reference this process
                                // holds on the object.
                                while (Marshal.ReleaseComObject(workbook) > 0) { }
                            }
                        }
                    }
                    excel.Application.Quit();
                }
            }
            finally
            {
                if (Marshal.IsComObject(excel.Application))
                {
                    while (Marshal.ReleaseComObject(excel.Application) > 0) { };
                }
                // Collecting and waiting for finalizers also cleans up wrappers that were created
                // implicitly, such as the Workbooks collection read above.
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
        }

        /// <summary>
        /// Without withCreate a missing file throws ArgumentException. The parent directory is
        /// created in every case that gets this far. A missing file becomes a new XSSFWorkbook that
        /// lives only in memory until NPOIClose writes it. An existing file is parsed by
        /// WorkbookFactory, which detects the format from its content.
        /// </summary>
        internal static NpoiIWorkbook NPOIOpenExcel(string filepath, bool withCreate = false)
        {

            NpoiIWorkbook workbook;
            FileInfo fi = new FileInfo(filepath);
            string fullpath = fi.FullName;

            if (!withCreate && !fi.Exists)
            {
                throw new ArgumentException(string.Format(Properties.Resources.NPOI_OpenExcel_FileNotFoundException, nameof(fullpath)));
            }

            fi.Directory?.Create();
            if (!fi.Exists)
            {
                workbook = new XSSFWorkbook();
            }
            else
            {
                // The stream is opened for reading only and is disposed as soon as
                // WorkbookFactory.Create returns.
                using (FileStream file = new FileStream(fullpath, FileMode.OpenOrCreate, FileAccess.Read))
                {
                    workbook = WorkbookFactory.Create(file);
                }
            }

            return workbook;
        }

        /// <summary>
        /// FileMode.Create creates or truncates the file, so the written workbook fully replaces
        /// whatever was at filepath. The workbook is closed after writing.
        /// </summary>
        internal static void NPOIClose(NpoiIWorkbook workbook, string filepath)
        {
            FileInfo fi = new FileInfo(filepath);
            string fullpath = fi.FullName;

            fi.Directory?.Create(); 
            using (FileStream file = new FileStream(fullpath, FileMode.Create, FileAccess.Write))
            {
                workbook.Write(file);
            }
            workbook.Close();
        }
    }
}
