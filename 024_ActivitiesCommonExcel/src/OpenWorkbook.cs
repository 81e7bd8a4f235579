/*
 * Workflow step that opens the workbook at PathToFile with the chosen backend and hands it on
 * through the Workbook output property. The NPOI backend, used by default and for any unknown
 * ExcelType value, reads an existing file into memory; the wrapper is built with NeedSaveAfterWork
 * false. The Interop backend starts a hidden Excel instance and works only on Windows. The opened
 * object stays open until it is closed, for example by the CloseWorkbook step, which writes NPOI
 * changes back or ends the Excel process.
 */
using VALVINOR;
using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using VALVINOR.Enums;
using System;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Versioning;
using ExcelMicrosoft = Microsoft.Office.Interop.Excel;



namespace Activities.CommonExcel
{
    [LocalizablePath("Activities_CommonExcel_Path", typeof(Properties.Resources))]
    [LocalizableScreenName("OpenWorkbook_ScreenName", typeof(Properties.Resources))]
    [LocalizableDescription("OpenWorkbook_Description", typeof(Properties.Resources))]
    [LocalizableRepresentation("OpenWorkbook_Representation", typeof(Properties.Resources))]
    [ImageAttribute(typeof(CloseWorkbook), "Activities.CommonExcel.Icons.commonExcel.png")]
    [HaveObjectsToCloseAttribute(true)]
    public class OpenWorkbook : Activity
    {
        [LocalizableScreenName("OpenWorkbook_FilePath_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("OpenWorkbook_FilePath_Description", typeof(Properties.Resources))]
        [IsFilePathChooser(FileType.XLSX, true)]
        [IsRequired(true)]
        public string PathToFile { get; set; }

        [LocalizableScreenName("OpenWorkbook_Workbook_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("OpenWorkbook_Workbook_Description", typeof(Properties.Resources))]
        [IsClosableAfterWork(true)]
        [IsOut(true, false)]
        public CommonExcelWorkbook Workbook { get; set; }

        [LocalizableScreenName("OpenWorkbook_ExcelType_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("OpenWorkbook_ExcelType_Description", typeof(Properties.Resources))]
        public ExcelType ExcelType { get; set; } = ExcelType.NPOI;

        public override void Execute(int? optionID)
        {
            // A null path fails with the property name before any backend is touched.
            PropertyException.ThrowIfNull(PathToFile, nameof(PathToFile));

            CommonExcelWorkbook workbook;
            switch (ExcelType)
            {
                case ExcelType.Interop:
                    {
                        // The run-time check matches the Windows-only SerializableApplication; on
                        // other systems Interop throws PlatformNotSupportedException.
                        if (OperatingSystem.IsWindows())
                        {
                            // Excel starts invisible and editable with no password, and a missing
                            // file is created and saved at PathToFile. The implicit operator turns
                            // the SerializableApplication into a CommonExcelWorkbook.
                            workbook = new SerializableApplication(ExcelHelper.InteropOpenExcel(false, PathToFile, false, string.Empty));
                        }
                        else
                        {
                            throw new PlatformNotSupportedException();
                        }
                        break;
                    }
                case ExcelType.NPOI:
                default:
                    {
                        // withCreate is false, so a missing file throws here instead of being
                        // created as in the Interop branch.
                        workbook = new CommonExcelWorkbook(ExcelHelper.NPOIOpenExcel(PathToFile, false), PathToFile);
                        break;
                    }
            }
            // Workbook is set only after opening succeeds, so a failed open leaves its earlier
            // value in place.
            Workbook = workbook;
        }
    }
}
