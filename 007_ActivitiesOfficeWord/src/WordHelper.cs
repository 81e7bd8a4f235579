/*
 * Drives Word through COM interop to read, write, replace, convert and save document content.
 * GetApp starts a hidden Word instance, and the extension methods take that instance and open the
 * target file through its Documents collection. They then act on the document and save it back or
 * close it. SafeQuit ends the instance. Table reading maps Word cells into DataTables by column
 * index, and table filling reshapes the Word table to the DataTable's size before writing every
 * cell through the selection. Saving under a name that contains a dot goes through a temporary
 * GUID-named file that is then renamed.
 */
using Microsoft.Office.Interop.Word;
using EVVIVIO.FeatureFlags;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using CodeContractor.FeatureManagement;

namespace Activities.Office.Word
{
    /// <summary>
    /// WordSaveAs calls this class only when the WordInisdeConnectorProcess feature is disabled.
    /// </summary>
    [Feature(Features.WordInisdeConnectorProcess, false)]
    internal static class WordHelper
    {

        /// <summary>
        /// Every call starts a separate hidden Word instance, and the caller owns it; WordSaveAs
        /// quits it with SafeQuit in a finally block.
        /// </summary>
        internal static Application GetApp()
        {
            var application = new ApplicationClass
            {
                Visible = false
            };
            return application;
        }

        /// <summary>
        /// Quit comes first, then the runtime wrapper's reference is released, and only when the
        /// object really is a COM object.
        /// </summary>
        internal static void SafeQuit(this Application application)
        {
            application.Quit();
            if (Marshal.IsComObject(application))
                Marshal.ReleaseComObject(application);
        }

        internal static void SaveAs(this Application app, string pathToWord, string newName, WordSaveFormat saveFormat)
        {
            Microsoft.Office.Interop.Word.Documents documents = app.Documents;
            Document document = documents.OpenNoRepairDialog(pathToWord);

            // Only the file-name part is checked, so a dot in a directory name does not matter;
            // "out\report.v2" takes the temporary-file path and ends up as "report.v2" plus the
            // extension Word gave the file.
            if (Path.GetFileName(newName).Contains('.'))
                FileNameWithDotSaveAs(document, newName, saveFormat);
            else
                SaveAs(document, newName, saveFormat);
        }

        /// <summary>
        /// With newLine true the text is added after the document's last word; otherwise the whole
        /// content is replaced. Either way the file is saved over itself and closed without a
        /// second save.
        /// </summary>
        internal static void WriteTextInWordFile(this Application app, string filePath, string text, bool newLine)
        {
            Microsoft.Office.Interop.Word.Documents documents = app.Documents;
            Document doc = documents.Open(filePath, false, false);
            if (newLine)
            {
                doc.Words.Last.InsertAfter(text);               
            }
            else
            {
                // This works on ActiveDocument and the application's Selection rather than doc, so
                // it depends on the just-opened document being the active one.
                Microsoft.Office.Interop.Word.Range range = app.ActiveDocument.Content;
                range.Delete();
                app.Selection.Text = text;
            }
            doc.SaveAs(filePath);
            doc.Close(false);
        }

        internal static string ReadTextFromFile(this Application app, string filePath)
        {
            Microsoft.Office.Interop.Word.Documents documents = app.Documents;
            Document doc = documents.Open(filePath, false, false);
            // Content.Text is returned raw, with Word's paragraph marks left in.
            var textFromWord = doc.Content.Text;
            doc.Close(false);
            return textFromWord;
        }

        internal static string ReadTextWithParagraphsFromFile(this Application app, string filePath)
        {
            Microsoft.Office.Interop.Word.Documents documents = app.Documents;
            Document doc = documents.Open(filePath, false, false);

            var textStringBuilder = new StringBuilder();
            // Word collections are 1-based, hence i + 1.
            for (int i = 0; i < doc.Paragraphs.Count; i++)
            {
                var paragrapgRange = doc.Paragraphs[i + 1].Range;
                string paragraphText = paragrapgRange.Text;
                // The trim strips paragraph marks, cell-end marks ('\a'), tabs and spaces from
                // both ends.
                paragraphText = paragraphText.Trim('\r', '\n', '\t', ' ', '\a');
                string paragraphNumbering = paragrapgRange.ListFormat.ListString;
                // A paragraph is skipped only when it has neither text nor list numbering. A
                // numbered "1." paragraph with text "Intro" becomes the line "1.\tIntro", and a
                // plain "Body" becomes "Body".
                if (string.IsNullOrWhiteSpace(paragraphText) && string.IsNullOrWhiteSpace(paragraphNumbering))
                    continue;

                string numberToTextSeparator = string.IsNullOrWhiteSpace(paragraphNumbering) ? string.Empty : "\t";
                textStringBuilder.AppendLine($"{paragraphNumbering}{numberToTextSeparator}{paragraphText}");
            }

            doc.Close(false);
            return textStringBuilder.ToString();
        }

        internal static void ReplaceTextInWordFile(this Application app, string filePath, string oldValue, string newValue, bool matchCase, bool withWildcards)
        {
            Microsoft.Office.Interop.Word.Documents documents = app.Documents;
            Document doc = documents.Open(filePath, false, false);

            // Common Find object for finding and replacing in body.
            Find findBody = app.Selection.Find;
            findBody.ClearFormatting();
            findBody.Text = oldValue;
            findBody.MatchCase = matchCase;
            findBody.MatchWildcards = withWildcards;
            findBody.Replacement.ClearFormatting();
            findBody.Replacement.Text = newValue;
            object replaceAll = WdReplace.wdReplaceAll;
            findBody.Execute(Replace: ref replaceAll);

            foreach (Section section in doc.Sections)
            {
                //перебираем нижние колонтитулы
                if (section.Footers != null)
                {
                    foreach (HeaderFooter headerFooter in section.Footers)
                    {
                        // Find object for finding and replacing in header footers.
                        Find findHeaderFooter = headerFooter.Range.Find;
                        findHeaderFooter.Execute(FindText: oldValue,
                            MatchCase: matchCase,
                            MatchWildcards: withWildcards,
                            ReplaceWith: newValue,
                            Replace: WdReplace.wdReplaceAll);
                    }
                }
                //перебираем верхние колонтитулы
                if (section.Headers != null)
                {
                    foreach (HeaderFooter headerFooter in section.Headers)
                    {
                        // Find object for finding and replacing in header footers.
                        Find findHeaderFooter = headerFooter.Range.Find;
                        findHeaderFooter.Execute(FindText: oldValue,
                            MatchCase: matchCase,
                            MatchWildcards: withWildcards,
                            ReplaceWith: newValue,
                            Replace: WdReplace.wdReplaceAll);
                    }
                }
            }

            doc.SaveAs(filePath);
            doc.Close(false);
        }

        /// <summary>
        /// One DataTable is produced per Word table, in document order.
        /// </summary>
        internal static List<DataTable> GetTables(this Application app, string filePath)
        {
            var readingDataTables = new List<DataTable>();
            var tables = app.Documents.Open(filePath, false, false).Tables;
            foreach (Table table in tables)
                readingDataTables.Add(ReadWordTableInDataTable(table));
            return readingDataTables;
        }

        /// <summary>
        /// Заполняет таблицы в Word и сохраняет файл
        /// </summary>
        /// <param name="filePath">Путь до файла Word</param>
        /// <param name="tables">Таблицы для заполнения</param>
        internal static void FillTablesInWord(this Application app, string filePath, List<DataTable> tables)
        {
            Microsoft.Office.Interop.Word.Documents documents = app.Documents;
            Document doc = documents.Open(filePath, false, false);

            // Word tables and DataTables are paired by position, so their counts must be equal.
            if (doc.Tables.Count != tables.Count)
                throw new Exception("Количество таблиц должно совпадать!");

            for (int i = 0; i < tables.Count; i++)
                FillDataTableInWordTable(doc.Tables[i + 1], tables[i]);

            doc.SaveAs(filePath);
            doc.Close();
        }

        /// <summary>
        /// Заполняет таблицу в Word значениями из таблицы
        /// </summary>
        /// <param name="wordTable">Таблица в Word</param>
        /// <param name="writingTable">Таблица для записи</param>
        private static void FillDataTableInWordTable(Table wordTable, DataTable writingTable)
        {
            // Any DataTable with no rows or no columns is rejected before the Word table is
            // changed.
            if (writingTable.Rows.Count == 0 || writingTable.Columns.Count == 0)
                throw new ArgumentException("Таблица не должна быть пустой.", nameof(writingTable));

            // Rows.Add(template) inserts a new row before row 1, and deleting removes row 1 each
            // time. For example, 5 data rows against 3 Word rows inserts 2 rows, while 2 data rows
            // against 4 Word rows deletes the first 2 rows.
            int addingRowsCount = writingTable.Rows.Count - wordTable.Rows.Count;
            if (addingRowsCount > 0)
            {
                var template = wordTable.Rows[1];
                for (int i = 0; i < addingRowsCount; i++)
                    wordTable.Rows.Add(template);
            }
            else if (addingRowsCount < 0)
                for (int i = addingRowsCount; i < 0; i++)
                    wordTable.Rows[1].Delete();

            int addingColumnsCount = writingTable.Columns.Count - wordTable.Columns.Count;
            if (addingColumnsCount > 0)
            {
                var template = wordTable.Columns[1];
                for (int i = 0; i < addingColumnsCount; i++)
                    wordTable.Columns.Add(template);

                // Column widths are equalised only after columns are added, not after they are
                // removed.
                wordTable.Columns.DistributeWidth();
            }
            else if (addingColumnsCount < 0)
                for (int i = addingColumnsCount; i < 0; i++)
                    wordTable.Columns[1].Delete();

            foreach (Cell cell in wordTable.Range.Cells)
            {
                // Word's RowIndex and ColumnIndex are 1-based, while DataTable indexes start at 0.
                var text = writingTable.Rows[cell.RowIndex - 1][cell.ColumnIndex - 1].ToString();
                cell.Select();
                cell.Application.Selection.Text = text;
            }
        }

        /// <summary>
        /// Columns are named Column1..ColumnN from the Word table's column count. Cells are
        /// consumed in Range.Cells order with iCell, and a column slot whose expected cell is
        /// missing gets "".
        /// </summary>
        private static DataTable ReadWordTableInDataTable(Table table)
        {
            var dataTable = new DataTable();
            var wordCells = table.Range.Cells;
            int iCell = 1;
            for (int a = 1; a <= table.Columns.Count; a++)
                dataTable.Columns.Add("Column" + a.ToString());
            for (int r = 0; r < table.Rows.Count; r++)
            {
                DataRow drow = dataTable.Rows.Add();
                for (int c = 1; c < dataTable.Columns.Count + 1; c++)
                {
                    // For example, in a 3-column table a row whose cells sit at columns 1 and 3
                    // gives: c=1 takes the first cell, c=2 meets ColumnIndex 3 and writes "", and
                    // c=3 takes that cell.
                    if (wordCells.Count < iCell || c != wordCells[iCell].ColumnIndex)
                        drow[c - 1] = "";
                    else
                    {
                        drow[c - 1] = GetCellValueWithMarker(wordCells[iCell].Range);
                        iCell++;
                    }
                }
                // AcceptChanges marks the row as unchanged, so the table has no pending row
                // changes.
                drow.AcceptChanges();
            }
            return dataTable;
        }

        /// <summary>
        /// Получает текст из ячейки с его маркерией
        /// </summary>
        private static string GetCellValueWithMarker(Microsoft.Office.Interop.Word.Range range)
        {
            var paragraphBuilder = new StringBuilder();
            foreach (Paragraph paragraph in range.Paragraphs)
            {
                // Paragraphs that belong to a list get their rendered number or bullet plus a
                // space in front, so the marker is kept in the value.
                if (paragraph.Range.ListFormat.List != null)
                    paragraphBuilder.Append(paragraph.Range.ListFormat.ListString + " ");
                paragraphBuilder.AppendLine(paragraph.Range.Text.TrimEnd('\a', '\r'));
            }
            // Each paragraph goes on its own line, and the trailing line break and cell marks are
            // trimmed from the end.
            return paragraphBuilder.ToString().TrimEnd('\a', '\r', '\n');
        }

        /// <summary>
        /// The document is closed right after saving, so it cannot be used after this call.
        /// </summary>
        private static void SaveAs(Document document, string name, WordSaveFormat saveFormat)
        {
            document.SaveAs2(name, saveFormat);
            document.Close();
        }

        private static void FileNameWithDotSaveAs(Document document, string pathToFile, WordSaveFormat saveFormat)
        {
            // The temporary GUID name has no dot, so the file is saved in the same directory and
            // the extension Word adds can be found afterwards.
            string tempName = Guid.NewGuid().ToString();
            string newPath = Path.Combine(Path.GetDirectoryName(pathToFile), tempName);
            SaveAs(document, newPath, saveFormat);

            // The first file matching GUID.* is taken as the saved file, and its extension is
            // appended to the requested name. An existing file at the target is overwritten.
            string tempFilePath = Directory.GetFiles(Path.GetDirectoryName(newPath), Path.GetFileName(newPath) + ".*")[0];
            string extension = Path.GetExtension(tempFilePath);
            File.Move(tempFilePath, pathToFile + extension, true);
        }
    }
}
