using ClosedXML.Excel;

namespace ExcelActivities.Tests;

/// <summary> Workbooks the tests make and read back with ClosedXML. </summary>
internal static class Book
{
    /// <summary> A "Data" sheet (Name/Qty: apple 3, pear 5, plum 7) and an empty "Out" sheet. </summary>
    public static string Create()
    {
        var path = Path.Combine(Directory.CreateTempSubdirectory("excel").FullName, "book.xlsx");
        using var book = new XLWorkbook();
        var data = book.AddWorksheet("Data");
        data.Cell("A1").Value = "Name";
        data.Cell("B1").Value = "Qty";
        var rows = new (string, int)[] { ("apple", 3), ("pear", 5), ("plum", 7) };
        for (int i = 0; i < rows.Length; i++)
        {
            data.Cell(i + 2, 1).Value = rows[i].Item1;
            data.Cell(i + 2, 2).Value = rows[i].Item2;
        }
        book.AddWorksheet("Out");
        book.SaveAs(path);
        return path;
    }

    public static XLWorkbook Open(string path) => new(path);
}
