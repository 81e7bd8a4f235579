/*
 * Saves the active workbook of the Excel instance behind ExcelVariable under a new path. If
 * SaveFormat is pdf it exports a PDF; otherwise it calls SaveAs with SaveFormat as the file
 * format. Execute first requires the source book's file to exist on disk. CreatePathToSave then
 * turns NewFilePath into a target path with no extension, filling in the source folder or file
 * name where NewFilePath lacks them.
 */
namespace Activities.Office.InteropExcel
{
    using Abstracts;
    using VALVINOR.Core.Attributes;
    using Microsoft.Office.Interop.Excel;
    using System.IO;
    using Properties;
    using ActivityRes = Properties.Resources;

    [LocalizableScreenName(nameof(ActivityRes.InteropExcelSaveAs_ScreenName), typeof(Properties.Resources))]
    [LocalizableDescription(nameof(ActivityRes.InteropExcelSaveAs_Description), typeof(Properties.Resources))]
    [LocalizableRepresentation(nameof(ActivityRes.InteropExcelSaveAs_Representation), typeof(ActivityRes))]
    [Image(typeof(ExcelInteropSaveAs), "Activities.Office.InteropExcel.Icons.save_as.svg")]
    [PathIndex(60, 50, 50)]
    public class ExcelInteropSaveAs : AbstractExcel
    {
        [LocalizableScreenName(nameof(ActivityRes.InteropExcelSaveAs_NewFilePath_ScreenName), typeof(Properties.Resources))]
        [LocalizableDescription(nameof(ActivityRes.InteropExcelSaveAs_NewFilePath_Description), typeof(Properties.Resources))]
        [IsFilePathChooser]
        public string NewFilePath { get; set; }

        [LocalizableScreenName(nameof(ActivityRes.InteropExcelSaveAs_SaveFormat_ScreenName), typeof(Properties.Resources))]
        [LocalizableDescription(nameof(ActivityRes.InteropExcelSaveAs_SaveFormat_Description), typeof(Properties.Resources))]
        public ExcelInteropSaveFormat SaveFormat { get; set; }

        public override void Execute(int? optionID)
        {
            // A book that only exists in memory, with no file yet at PathToBook, stops here with
            // FileNotFoundException.
            if (!new FileInfo(ExcelVariable.PathToBook).Exists)
                throw new FileNotFoundException(ExcelVariable.PathToBook);

            var pathSave = new FileInfo(CreatePathToSave(NewFilePath));
            // The book saved is whichever one is active in that Excel application, reached through
            // Application.ActiveWorkbook.
            var workbook = ExcelVariable.GetInteropWorkbook().Application.ActiveWorkbook;

            if (SaveFormat == ExcelInteropSaveFormat.pdf)
                workbook.ExportAsFixedFormat(XlFixedFormatType.xlTypePDF, pathSave.FullName);
            else
                workbook.SaveAs(pathSave.FullName, SaveFormat, AccessMode: XlSaveAsAccessMode.xlNoChange);
        }

        /// <summary>
        /// For a source of C:\data\book.xlsx: an empty path gives C:\data\book; "C:\out\" gives
        /// C:\out\book; "C:\out\report.pdf" gives C:\out\report; an existing folder "C:\out" gives
        /// C:\out\book. The extension test comes before the folder test, so an existing folder
        /// named "v1.2" becomes the file path "v1".
        /// </summary>
        private string CreatePathToSave(string path)
        {
            var originalFileName = System.IO.Path.GetFileNameWithoutExtension(ExcelVariable.PathToBook);

            if (string.IsNullOrWhiteSpace(path))
                return System.IO.Path.ChangeExtension(ExcelVariable.PathToBook, null);

            if (string.IsNullOrWhiteSpace(System.IO.Path.GetFileNameWithoutExtension(path)))
                return System.IO.Path.Combine(path, originalFileName);

            if (!string.IsNullOrEmpty(System.IO.Path.GetExtension(path)))
                return System.IO.Path.ChangeExtension(path, null);

            if (Directory.Exists(path))
                return System.IO.Path.Combine(path, originalFileName);

            return path;
        }
    }
}
