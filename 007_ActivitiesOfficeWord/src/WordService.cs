/*
 * Drives one Word COM application instance over a single file path, for the Word activities.
 * OpenWord must be called first: every document operation dereferences WordApplication with the
 * null-forgiving operator. Each public operation opens the file through OpenDocument and works on
 * the returned Document, and most then save over the same path and close it. Dispose quits Word
 * and releases the COM object, so callers wrap the service in using.
 */
using VALVINOR.Core;
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Text;
using Microsoft.Office.Interop.Word;
using System.IO;
using Path = System.IO.Path;

namespace Activities.Office.Word;

[SupportedOSPlatform("windows")]
internal sealed class WordService : IDisposable
{
    /// <summary>
    /// Null until OpenWord runs. Dispose relies on this to skip the quit when Word was never
    /// started.
    /// </summary>
    private Microsoft.Office.Interop.Word.Application? WordApplication { get; set; }
    public FilePath FilePath { get; }

    public WordService(FilePath filePath)
    {
        FilePath = filePath;
    }

    public void OpenWord(bool visibility)
    {
        // Each call starts a new Word process. Alerts are turned off so modal dialogs cannot block
        // unattended automation.
        WordApplication = new ApplicationClass
        {
            Visible = visibility,
            DisplayAlerts = WdAlertLevel.wdAlertsNone
        };
    }

    public void Dispose()
    {
        if (WordApplication is null)
            return;

        // Quit comes before ReleaseComObject, because after release the object can no longer be
        // used to close Word.
        WordApplication.Quit();
        if (Marshal.IsComObject(WordApplication))
            Marshal.ReleaseComObject(WordApplication);
    }

    public void SaveAs(string newName, WordSaveFormat saveFormat)
    {
        var document = OpenDocument(FilePath);

        // Only the file-name part is checked. For example, "C:\out\report.v2" contains a dot, so
        // it goes through the temp-file route; "C:\out\report" has none and is saved directly.
        if (Path.GetFileName(newName).Contains('.'))
            FileNameWithDotSaveAs(document, newName, saveFormat);
        else
            SaveAs(document, newName, saveFormat);
    }

    public void WriteTextInWordFile(string text, bool newLine)
    {
        var doc = OpenDocument(FilePath);
        // The caller passes newLine true for append mode. The text then goes after the last word.
        // Otherwise the whole content is deleted and replaced through the selection.
        if (newLine)
        {
            doc.Words.Last.InsertAfter(text);
        }
        else
        {
            // This reaches through ActiveDocument and Selection rather than doc, so it assumes the
            // document just opened is the active one.
            var content = WordApplication!.ActiveDocument.Content;
            content.Delete();
            WordApplication.Selection.Text = text;
        }
        doc.SaveAs(FilePath.ToString());
        doc.Close(false);
    }

    public string ReadTextFromFile()
    {
        var doc = OpenDocument(FilePath);
        var text = doc.Content.Text;
        doc.Close(false);
        return text;
    }

    public string ReadTextWithParagraphsFromFile()
    {

        var doc = OpenDocument(FilePath);
        var builder = new StringBuilder();
        // Word collections are 1-based, hence i + 1.
        for (int i = 0; i < doc.Paragraphs.Count; i++)
        {
            var paragraphRange = doc.Paragraphs[i + 1].Range;
            string paragraphText = paragraphRange.Text;
            // '\a' is the end-of-cell mark Word puts in paragraph text inside tables. It is
            // trimmed along with the paragraph mark and whitespace.
            paragraphText= paragraphText.Trim('\r','\n','\t',' ','\a');
            var paragraphNumber = paragraphRange.ListFormat.ListString;
            // A paragraph is kept if it has text or a list number. An empty numbered item still
            // yields its number. For example, number "1." with text "Intro" becomes "1.\tIntro",
            // and unnumbered text gets no tab.
            if (!string.IsNullOrWhiteSpace(paragraphText) || !string.IsNullOrWhiteSpace(paragraphNumber))
            {
                var tab = string.IsNullOrWhiteSpace(paragraphNumber) ? string.Empty : "\t";
                builder.AppendLine($"{paragraphNumber}{tab}{paragraphText}");
            }
        }
        doc.Close(false);
        return builder.ToString();
    }

    public void ReplaceTextInWordFile(string oldValue, string newValue, bool matchCase, bool withWildcards)
    {
        var doc = OpenDocument(FilePath);
        // A selection-based Find only covers the main text. Headers and footers are separate
        // stories, so they are searched again per section further down.
        var find = WordApplication!.Selection.Find;
        find.ClearFormatting();
        find.Text = oldValue;
        find.MatchCase = matchCase;
        find.MatchWildcards = withWildcards;
        find.Replacement.ClearFormatting();
        find.Replacement.Text = newValue;
        object replaceAll = WdReplace.wdReplaceAll;
        object missing = Type.Missing;
        // Execute's arguments are positional: the eleventh is Replace. The search text, case and
        // wildcard options are set through the properties above instead.
        find.Execute(missing, missing, missing, missing, missing, missing, missing, missing, missing, missing,
                     replaceAll, missing, missing, missing, missing);

        foreach (Section section in doc.Sections)
        {
            if (section.Footers is not null)
            {
                foreach (HeaderFooter footer in section.Footers)
                {
                    var findFooter = footer.Range.Find;
                    object text = oldValue;
                    object matchCaseFooter = matchCase;
                    object matchWildCard = withWildcards;
                    object replaceText = newValue;
                    // Here the options go by position: first FindText, second MatchCase, fourth
                    // MatchWildcards, tenth ReplaceWith, eleventh Replace.
                    findFooter.Execute(ref text, ref matchCaseFooter, ref missing, ref matchWildCard, ref missing, ref missing, ref missing, ref missing, ref missing, ref replaceText, ref replaceAll, ref missing, ref missing, ref missing, ref missing);
                }

            }
            if (section.Headers is not null)
            {
                foreach (HeaderFooter header in section.Headers)
                {
                    var findHeader = header.Range.Find;
                    object text = oldValue;
                    object matchCaseHeader = matchCase;
                    object matchWildCard = withWildcards;
                    object replaceText = newValue;
                    findHeader.Execute(ref text, ref matchCaseHeader, ref missing, ref matchWildCard, ref missing, ref missing, ref missing, ref missing, ref missing, ref replaceText, ref replaceAll, ref missing, ref missing, ref missing, ref missing);
                }
            }
        }
        doc.SaveAs(FilePath.ToString());
        doc.Close(false);
    }

    public List<DataTable> GetTables()
    {
        var doc = OpenDocument(FilePath);
        var tables = new List<DataTable>();
        foreach (Table table in doc.Tables)
        {
            tables.Add(ReadWordTableInDataTable(table));
        }
        return tables;
    }

    /// <summary>
    /// Чтение в DataTable
    /// </summary>
    private DataTable ReadWordTableInDataTable(Table table)
    {
        var dataTable = new DataTable();
        var cells = table.Range.Cells;
        // cellIndex walks the flat 1-based cell list of the whole table across all rows. It
        // advances only when a cell is consumed.
        var cellIndex = 1;

        for (var x = 1; x <= table.Columns.Count; x++)
        {
            // Columns are named Column1, Column2 and so on, because the Word table carries no
            // header names.
            dataTable.Columns.Add("Column" + x);
        }

        for (var i = 0; i < table.Rows.Count; i++)
        {
            var dtRow = dataTable.Rows.Add();
            for (var j = 1; j < dataTable.Columns.Count + 1; j++)
            {
                // With merged cells a row has fewer cells than columns. Example: 3 columns, where
                // row 1's second cell spans columns 2–3, so its cells have ColumnIndex 1 and 2. At
                // j = 3 the next cell is row 2's, with ColumnIndex 1, which is not 3, so the
                // position gets "". The Count check stops the walk after the last cell.
                if (cells.Count >= cellIndex && j == cells[cellIndex].ColumnIndex)
                {
                    dtRow[j - 1] = GetCellValueWithMarker(cells[cellIndex].Range);
                    cellIndex++;
                }
                else
                {
                    dtRow[j - 1] = "";
                }
            }
            // Marks the row as unchanged, so the returned table holds no pending additions.
            dtRow.AcceptChanges();
        }
        return dataTable;
    }

    public void FillTablesInWord(List<DataTable> tables)
    {
        var doc = OpenDocument(FilePath);

        // Tables are matched by position, first DataTable to first Word table, so the counts must
        // be equal.
        if (doc.Tables.Count != tables.Count)
        {
            throw new Exception("Количество таблиц должно совпадать!");
        }

        for (int i = 0; i < tables.Count; i++)
        {
            FillDataTableInWordTable(doc.Tables[i + 1], tables[i]);
        }

        doc.SaveAs(FilePath.ToString());
        doc.Close();
    }

    private static string GetCellValueWithMarker(Microsoft.Office.Interop.Word.Range range)
    {
        var builder = new StringBuilder();

        foreach (Microsoft.Office.Interop.Word.Paragraph paragraph in range.Paragraphs)
        {
            // List paragraphs get their numbering string and a space in front of the text.
            if (paragraph.Range.ListFormat.List is not null)
            {
                builder.Append(paragraph.Range.ListFormat.ListString + " ");
            }

            builder.AppendLine(paragraph.Range.Text.TrimEnd('\a','\r'));
        }
        // Paragraphs are joined by newlines. The trailing break and cell marks from the last
        // paragraph are removed.
        return builder.ToString().TrimEnd('\a','\r','\n');
    }

    private Document OpenDocument(FilePath filePath) =>
        WordApplication!.Documents.OpenNoRepairDialog(filePath.ToString(), false, false, Revert: false, OpenAndRepair: false, NoEncodingDialog: true);

    private void FillDataTableInWordTable(Table wordTable, DataTable writingTable)
    {
        if (writingTable.Rows.Count == 0 || writingTable.Columns.Count == 0)
            throw new ArgumentException("Таблица не должна быть пустой.", nameof(writingTable));

        // Rows are inserted before row 1 and deleted from row 1, so resizing happens at the top.
        // Example: 5 data rows and a 3-row table give diffRows 2 and two insertions. With -2 the
        // loop runs for i = -2 and -1, deleting twice.
        var diffRows = writingTable.Rows.Count - wordTable.Rows.Count;

        if (diffRows > 0)
        {
            var template = wordTable.Rows[1];
            for (var i = 0; i < diffRows; i++)
                wordTable.Rows.Add(template);
        }
        else if (diffRows < 0)
        {
            for (var i = diffRows; i < 0; i++)
                wordTable.Rows[1].Delete();
        }

        var diffColumns = writingTable.Columns.Count - wordTable.Columns.Count;

        if (diffColumns > 0)
        {
            var template = wordTable.Columns[1];
            for (var i = 0; i < diffColumns; i++)
                wordTable.Columns.Add(template);
            // Spreads the widened column set evenly across the table width.
            wordTable.Columns.DistributeWidth();
        }
        else if (diffColumns < 0)
        {
            for (var i = diffColumns; i < 0; i++)
                wordTable.Columns[1].Delete();
        }

        foreach (Cell cell in wordTable.Range.Cells)
        {
            // Cell indices are 1-based, so each Word cell reads the DataTable value at one less in
            // row and column.
            var text = writingTable.Rows[cell.RowIndex - 1][cell.ColumnIndex - 1].ToString();

            cell.Select();
            // Setting the selection text replaces the cell's whole content.
            cell.Application.Selection.Text = text;
        }
    }

    private void SaveAs(Document document, string name, WordSaveFormat saveFormat)
    {
        // The enum is passed as FileFormat, which is why WordSaveFormat's member numbers matter.
        document.SaveAs2(name, saveFormat);
        document.Close();
    }

    private void FileNameWithDotSaveAs(Document document, string pathToFile, WordSaveFormat saveFormat)
    {
        var tempName = Guid.NewGuid().ToString();
        // A GUID stem gives a name that will not collide in the target directory. It has no dot,
        // so Word adds its own extension to it.
        var tempPath = Path.Combine(Path.GetDirectoryName(pathToFile)!, tempName);
        SaveAs(document, tempPath, saveFormat); // задает свое расширение для файла, которе пользователь указал в имени, поэтому создается temp файл с таким же именнем
        // The wildcard finds the file Word wrote, whatever extension it chose.
        var realTempFile = Directory.GetFiles(Path.GetDirectoryName(tempPath)!, Path.GetFileName(tempPath) + ".*")[0]; // get temp file with word saved extension
        var wordExtension = Path.GetExtension(realTempFile);
        // Word's extension is appended after the user's dotted name. If Word wrote "<guid>.docx",
        // the target "C:\out\report.v2" becomes "C:\out\report.v2.docx"; an existing file there is
        // overwritten.
        File.Move(realTempFile, pathToFile + wordExtension, true);
    }
}
