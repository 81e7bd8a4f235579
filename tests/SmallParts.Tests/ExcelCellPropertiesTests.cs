using System.ComponentModel.DataAnnotations;
using System.Reflection;
using ExcelCellProperties;
using Xunit;

namespace SmallParts.Tests;

public class ExcelCellPropertiesTests
{
    [Fact]
    public void Ranges_intersect_and_open_ends_span_the_sheet()
    {
        Assert.Equal("B3:C5", new ExcelRange("A1:C5").Intersect(new ExcelRange("B3:D9")).ToString());
        Assert.Equal("B3:D3", new ExcelRange("b3:d9").GetHeaderRange().ToString());

        var column = new ExcelRange("C:C");
        Assert.Equal((3, 1, 3, int.MaxValue),
            (column.StartExcelPoint.Column, column.StartExcelPoint.Row, column.EndExcelPoint.Column, column.EndExcelPoint.Row));
        Assert.Equal(28, new ExcelPoint("AB1", true).Column);
    }

    [Fact]
    public void Bad_addresses_are_rejected()
    {
        Assert.Throws<ArgumentNullException>(() => new ExcelRange("A1"));
        Assert.Throws<ArgumentException>(() => new ExcelRange("A1:B2:C3"));
        Assert.Throws<ArgumentOutOfRangeException>(() => new ExcelPoint("Ж1", true));
    }

    [Fact]
    public void Addresses_sort_by_column_then_row()
    {
        var addresses = new List<string> { "AA1", "A10", "B2", "A9" };
        addresses.Sort(new CellAddressNameComparer());
        Assert.Equal(["A9", "A10", "B2", "AA1"], addresses);
    }

    [Fact]
    public void Unchanged_reads_as_false_and_enum_labels_come_from_resources()
    {
        Assert.False(CellProperties.ConvertToBool(XLEnums.BoolWithUnchange.NoChanges));
        Assert.Equal(XLEnums.BoolWithUnchange.False, CellProperties.ConvertFromBool(false));

        var display = typeof(XLEnums.HorizontalAlignment).GetField(nameof(XLEnums.HorizontalAlignment.Left))!
            .GetCustomAttribute<DisplayAttribute>()!;
        Assert.Equal("HorizontalAlignment_Left", display.GetName());
    }
}
