using System.Data;
using Activities.OpenOffice.Calc;
using Activities.OpenOffice.Calc.Builder.Types;
using VALVINOR;
using VALVINOR.Core.Base;

namespace DocumentActivities.Tests;

public class CalcTests
{
    /// <summary>A float cell as LibreOffice writes it.</summary>
    private static string Float(int value) => $"<table:table-cell office:value-type=\"float\" office:value=\"{value}\"><text:p>{value}</text:p></table:table-cell>";

    /// <summary>Opens a sheet in LibreOffice's layout: the rows, then repeated empty rows, each to column 1024.</summary>
    private static ScriptBuilder Connect(string? rows = null) => new ScriptBuilder()
        .WithScriptVariables("doc", typeof(CalcDocument))
        .WithScriptVariables("cell", typeof(CalcCell))
        .WithScriptVariables("table", typeof(DataTable))
        .WithStep<ConnectCalc>()
            .WithPropertyValue(nameof(ConnectCalc.FileName), OdfFile.Create(".ods", "application/vnd.oasis.opendocument.spreadsheet",
                "<office:spreadsheet><table:table table:name=\"Sheet1\"><table:table-column table:number-columns-repeated=\"1024\"/>" +
                (rows ?? "<table:table-row><table:table-cell office:value-type=\"string\"><text:p>Name</text:p></table:table-cell>" +
                Float(5) + "<table:table-cell table:number-columns-repeated=\"1022\"/></table:table-row>") +
                "<table:table-row table:number-rows-repeated=\"1048575\"><table:table-cell table:number-columns-repeated=\"1024\"/></table:table-row>" +
                "</table:table></office:spreadsheet>"))
            .WithPropertyExpression(nameof(ConnectCalc.Result), "doc");

    private static ScriptBuilder ReadRange(ScriptBuilder builder, string range) => builder
        .WithStep<ReadRange>()
            .WithPropertyExpression(nameof(Activities.OpenOffice.Calc.ReadRange.Document), "doc")
            .WithPropertyValue(nameof(Activities.OpenOffice.Calc.ReadRange.Range), range)
            .WithPropertyExpression(nameof(Activities.OpenOffice.Calc.ReadRange.ResultAsTable), "table");

    private static ScriptBuilder LogTable(ScriptBuilder builder) => builder
        .WithStep<WriteLog>().WithPropertyExpression(nameof(WriteLog.Text),
            "table.Columns.Count + \":\" + string.Join(\";\", table.Rows.Cast<System.Data.DataRow>().Select(r => string.Join(\"|\", r.ItemArray)))");

    [Fact]
    public async Task ReadsAndWritesCellsAndRangesThenSaves()
    {
        var builder = Connect()
            .WithStep<ReadCell>().WithOption(0)
                .WithPropertyExpression(nameof(ReadCell.Document), "doc")
                .WithPropertyValue(nameof(ReadCell.Cell), "B1")
                .WithPropertyExpression(nameof(ReadCell.Result), "cell")
            .WithStep<WriteLog>().WithPropertyExpression(nameof(WriteLog.Text), "cell.Type + \" \" + cell.GetValue()")
            .WithStep<WriteCell>().WithOption(0)
                .WithPropertyExpression(nameof(WriteCell.Document), "doc")
                .WithPropertyValue(nameof(WriteCell.CellName), "C2")
                .WithPropertyValue(nameof(WriteCell.TypeOfCell), CalcCellType.Float)
                .WithPropertyValue(nameof(WriteCell.Value), "2.5");
        builder = ReadRange(builder, "A1:B1")
            .WithStep<WriteRange>().WithOption(0)
                .WithPropertyExpression(nameof(WriteRange.Document), "doc")
                .WithPropertyExpression(nameof(WriteRange.Range), "table")
                .WithPropertyValue(nameof(WriteRange.StartCell), "A3")
            .WithStep<SaveCalc>().WithPropertyExpression(nameof(SaveCalc.Document), "doc")
            .WithStep<ConnectCalc>()
                .WithPropertyExpression(nameof(ConnectCalc.FileName), "doc.FilePath")
                .WithPropertyExpression(nameof(ConnectCalc.Result), "doc");
        var script = LogTable(ReadRange(builder, "A1:C3")).Build();

        var run = await RobotRun.RunAsync(script);

        Assert.True(run.Errors.Count == 0, run.ToString());
        Assert.Equal(new[] { "float 5", "3:Name|5|;||2.5;Name|5|" }, run.Log);
    }

    [Fact]
    public async Task WriteCellKeepsTheOtherCellsAndTheSheetsWidth()
    {
        var row = (int a, int b) => "<table:table-row>" + Float(a) + Float(b) + "<table:table-cell table:number-columns-repeated=\"1022\"/></table:table-row>";
        var builder = Connect(row(1, 2) + row(3, 4))
            .WithStep<WriteCell>().WithOption(0)
                .WithPropertyExpression(nameof(WriteCell.Document), "doc")
                .WithPropertyValue(nameof(WriteCell.CellName), "C3")
                .WithPropertyValue(nameof(WriteCell.TypeOfCell), CalcCellType.Float)
                .WithPropertyValue(nameof(WriteCell.Value), "9");
        foreach (var name in new[] { "A1", "B2" })
            builder = builder
                .WithStep<ReadCell>().WithOption(0)
                    .WithPropertyExpression(nameof(ReadCell.Document), "doc")
                    .WithPropertyValue(nameof(ReadCell.Cell), name)
                    .WithPropertyExpression(nameof(ReadCell.Result), "cell")
                .WithStep<WriteLog>().WithPropertyExpression(nameof(WriteLog.Text), "cell.Type + \" \" + cell.GetValue()");

        var run = await RobotRun.RunAsync(LogTable(ReadRange(builder, "")).Build());

        Assert.True(run.Errors.Count == 0, run.ToString());
        Assert.Equal(new[] { "float 1", "float 4", "3:1|2|;3|4|;||9" }, run.Log);
    }

    [Theory]
    [InlineData(false, "2:9|8;7|8")]
    [InlineData(true, "2:8|8;7|8")]
    public async Task WriteKeepsTheRowsOfARepeatedRow(bool range, string expected)
    {
        var builder = Connect("<table:table-row table:number-rows-repeated=\"2\">" + Float(7) + Float(8) +
            "<table:table-cell table:number-columns-repeated=\"1022\"/></table:table-row>");
        builder = range
            ? ReadRange(builder, "B1:B1").WithStep<WriteRange>().WithOption(0)
                .WithPropertyExpression(nameof(WriteRange.Document), "doc")
                .WithPropertyExpression(nameof(WriteRange.Range), "table")
                .WithPropertyValue(nameof(WriteRange.StartCell), "A1")
            : builder.WithStep<WriteCell>().WithOption(0)
                .WithPropertyExpression(nameof(WriteCell.Document), "doc")
                .WithPropertyValue(nameof(WriteCell.CellName), "A1")
                .WithPropertyValue(nameof(WriteCell.TypeOfCell), CalcCellType.Float)
                .WithPropertyValue(nameof(WriteCell.Value), "9");

        var run = await RobotRun.RunAsync(LogTable(ReadRange(builder, "A1:B2")).Build());

        Assert.True(run.Errors.Count == 0, run.ToString());
        Assert.Equal(new[] { expected }, run.Log);
    }

    [Fact]
    public async Task ReadRangeWithoutRangeKeepsEachValueInItsColumn()
    {
        var script = LogTable(ReadRange(Connect("<table:table-row>" + Float(1) + "<table:table-cell/>" + Float(3) +
            "<table:table-cell table:number-columns-repeated=\"1021\"/></table:table-row>"), "")).Build();

        var run = await RobotRun.RunAsync(script);

        Assert.True(run.Errors.Count == 0, run.ToString());
        Assert.Equal(new[] { "3:1||3" }, run.Log);
    }

    [Fact]
    public async Task BadRangeIsReported()
    {
        var run = await RobotRun.RunAsync(ReadRange(Connect(), "A1:").Build());

        Assert.StartsWith("Range is not found error", Assert.Single(run.Errors));
    }

    [Theory]
    [InlineData("12:30 AM", "PT0H30M00S")]
    [InlineData("2:30:15 PM", "PT14H30M15S")]
    public void ClockTimesBecomeTwentyFourHourDurations(string time, string expected)
    {
        Assert.True(Activities.OpenOffice.Calc.Converters.CalcTimeConverter.TryConvertStringToCalcTime(time, out var value));
        Assert.Equal(expected, value);
    }
}
