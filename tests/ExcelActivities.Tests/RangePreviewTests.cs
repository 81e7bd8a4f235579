using Activities.CommonExcel;
using ClosedXML.Excel;
using Xunit;

namespace ExcelActivities.Tests;

/// <summary> The sheet preview Studio's Excel range picker draws (024's ExternalExcelActivityHelper). </summary>
public class RangePreviewTests
{
    [Fact]
    public void Preview_gives_the_sheets_the_cell_texts_and_NPOI_border_styles()
    {
        var path = Book.Create();
        using (var book = Book.Open(path))
        {
            book.Worksheet("Data").Cell("A1").Style.Border.BottomBorder = XLBorderStyleValues.Thin;
            book.Worksheet("Data").Cell("B1").Style.Border.BottomBorder = XLBorderStyleValues.Thick;
            book.Save();
        }

        var helper = new ExternalExcelActivityHelper();
        var cells = helper.GetSheetCells(path, "Data").Cells;

        Assert.Equal(new[] { "Data", "Out" }, helper.GetSheetNames(path));
        Assert.Equal((4, 2), (cells.GetLength(0), cells.GetLength(1)));
        Assert.Equal("Name", cells[0, 0].Text);
        Assert.Equal("7", cells[3, 1].Text);
        // The picker reads these numbers as NPOI's BorderStyle.
        Assert.Equal((short)NPOI.SS.UserModel.BorderStyle.Thin, cells[0, 0].BorderBottom);
        Assert.Equal((short)NPOI.SS.UserModel.BorderStyle.Thick, cells[0, 1].BorderBottom);
        Assert.True(cells[1, 0].Top >= cells[0, 0].Top + cells[0, 0].Height);
    }
}
