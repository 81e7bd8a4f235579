using System.Data;
using Activities.CommonExcel;
using Activities.Office.InteropExcel;
using VALVINOR;
using VALVINOR.Core.Base;

namespace ExcelActivities.Tests;

/// <summary>
/// 053 (Excel COM) activities, run on the interop stand-in (stubs/Microsoft.Office.Interop.Excel),
/// which works on the file with ClosedXML.
/// </summary>
public class InteropExcelTests
{
    private static ScriptBuilder Connect(string path) => new ScriptBuilder()
        .WithScriptVariables("excel", typeof(CommonExcelWorkbook))
        .WithScriptVariables("table", typeof(DataTable))
        .WithScriptVariables("text", typeof(string))
        .WithScriptVariables("error", typeof(Exception))
        .WithStep<ConnectExcel>()
            .WithPropertyValue(nameof(ConnectExcel.PathToFile), path)
            .WithPropertyExpression(nameof(ConnectExcel.ExcelVariable), "excel");

    [Fact]
    public async Task ReadsWritesCopiesSheetsAndSavesOnClose()
    {
        var path = Book.Create();
        var script = Connect(path)
            .WithStep<ReadRangeNew>()
                .WithPropertyExpression(nameof(ReadRangeNew.ExcelVariable), "excel")
                .WithPropertyValue(nameof(ReadRangeNew.NameList), "Data")
                .WithPropertyValue(nameof(ReadRangeNew.Range), "a1:b3")
                .WithPropertyExpression(nameof(ReadRangeNew.DataTable), "table")
            .WithStep<WriteRange>()
                .WithPropertyExpression(nameof(WriteRange.ExcelVariable), "excel")
                .WithPropertyValue(nameof(WriteRange.NameList), "Out")
                .WithPropertyValue(nameof(WriteRange.StartCell), "B2")
                .WithPropertyExpression(nameof(WriteRange.DataTable), "table")
            .WithStep<WriteCell>()
                .WithPropertyExpression(nameof(WriteCell.ExcelVariable), "excel")
                .WithPropertyValue(nameof(WriteCell.NameList), "Data")
                .WithPropertyValue(nameof(WriteCell.Cell), "C1")
                .WithPropertyValue(nameof(WriteCell.Data), "done")
            .WithStep<ReadCell>()
                .WithPropertyExpression(nameof(ReadCell.ExcelVariable), "excel")
                .WithPropertyValue(nameof(ReadCell.NameList), "Out")
                .WithPropertyValue(nameof(ReadCell.Cell), "C4")
                .WithPropertyExpression(nameof(ReadCell.CellValue), "text")
            .WithStep<WriteLog>().WithPropertyExpression(nameof(WriteLog.Text), "text")
            .WithStep<CopySheet>().WithOption(0)
                .WithPropertyExpression(nameof(CopySheet.ExcelVariable), "excel")
                .WithPropertyValue(nameof(CopySheet.NameList), "Data")
                .WithPropertyValue(nameof(CopySheet.NewSheetName), "Copy")
            .WithStep<RunMacro>().WithOption(0)
                .WithPropertyExpression(nameof(RunMacro.ExcelVariable), "excel")
                .WithPropertyValue(nameof(RunMacro.NameList), "Data")
                .WithPropertyValue(nameof(RunMacro.MacroName), "Hello")
                .WithPropertyExpression(nameof(RunMacro.MacrosException), "error")
            .WithStep<WriteLog>().WithPropertyExpression(nameof(WriteLog.Text), "error.Message")
            .WithStep<ClosedConnectionExcel>().WithPropertyExpression(nameof(ClosedConnectionExcel.ExcelVariable), "excel")
            .Build();

        var run = await RobotRun.RunAsync(script);

        Assert.True(run.Errors.Count == 0, run.ToString());
        Assert.Equal(new[] { "5", "Cannot run the macro 'Hello'. VBA macros need Microsoft Excel." }, run.Log);
        using var book = Book.Open(path);
        Assert.Equal(new[] { "Data", "Copy", "Out" }, book.Worksheets.Select(s => s.Name));
        Assert.Equal("done", book.Worksheet("Data").Cell("C1").GetString());
        Assert.Equal(new[] { "Name|Qty", "apple|3", "pear|5" },
            book.Worksheet("Out").RowsUsed().Select(r => r.Cell(2).GetString() + "|" + r.Cell(3).GetString()));
    }

    [Fact]
    public async Task LoopEndsAfterItsLastBlockAndTheRobotGoesOn()
    {
        var script = Connect(Book.Create())
            .WithScriptVariables("n", typeof(int))
            .WithStep<ReadRangeInLoop>()
                .WithPropertyExpression(nameof(ReadRangeInLoop.ExcelVariable), "excel")
                .WithPropertyValue(nameof(ReadRangeInLoop.NameList), "Data")
                .WithPropertyValue(nameof(ReadRangeInLoop.Range), "A1:B10")
                .WithPropertyValue(nameof(ReadRangeInLoop.NumberRowsInOutput), 2)
                .WithPropertyExpression(nameof(ReadRangeInLoop.DataTable), "table")
                .WithPropertyExpression(nameof(ReadRangeInLoop.Counter), "n")
                .Do(b => b.WithStep<WriteLog>().WithPropertyExpression(nameof(WriteLog.Text), "n + \": \" + table.Rows.Count"))
            .WithStep<WriteLog>().WithPropertyValue(nameof(WriteLog.Text), "after")
            .Build();

        var run = await RobotRun.RunAsync(script);

        Assert.True(run.Errors.Count == 0, run.ToString());
        Assert.Equal(new[] { "1: 2", "2: 1", "after" }, run.Log);
    }

    [Fact]
    public async Task LoopOnMissingSheetIsReportedWithItsOwnError()
    {
        var script = Connect(Book.Create())
            .WithStep<ReadRangeInLoop>()
                .WithPropertyExpression(nameof(ReadRangeInLoop.ExcelVariable), "excel")
                .WithPropertyValue(nameof(ReadRangeInLoop.NameList), "Missing")
                .WithPropertyValue(nameof(ReadRangeInLoop.Range), "A1:B3")
            .Build();

        var run = await RobotRun.RunAsync(script);

        var error = Assert.Single(run.Errors);
        Assert.StartsWith("Exception_SheetNotFound", error);
        Assert.Contains("ReadRangeInLoop_ScreenName", error);
    }

    [Fact]
    public async Task BadRangeIsReported()
    {
        var script = Connect(Book.Create())
            .WithStep<ReadRangeNew>()
                .WithPropertyExpression(nameof(ReadRangeNew.ExcelVariable), "excel")
                .WithPropertyValue(nameof(ReadRangeNew.NameList), "Data")
                .WithPropertyValue(nameof(ReadRangeNew.Range), "A1:")
                .WithPropertyExpression(nameof(ReadRangeNew.DataTable), "table")
            .Build();

        var run = await RobotRun.RunAsync(script);

        Assert.StartsWith("Exception from HRESULT: 0x800A03EC", Assert.Single(run.Errors));
    }
}
