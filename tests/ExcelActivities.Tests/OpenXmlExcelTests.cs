using System.Data;
using Activities.Office.OpenXMLExcel;
using VALVINOR;
using VALVINOR.Core.Base;

namespace ExcelActivities.Tests;

/// <summary> 047 (ClosedXML) activities: a range read two rows at a time, each batch appended to another sheet. </summary>
public class OpenXmlExcelTests
{
    [Fact]
    public async Task LoopReadsRangeInBatchesAndAppendsEachToAnotherSheet()
    {
        var path = Book.Create();
        var script = new ScriptBuilder()
            .WithScriptVariables("table", typeof(DataTable))
            .WithScriptVariables("n", typeof(int))
            .WithStep<ReadRangeInLoop>()
                .WithPropertyValue(nameof(ReadRangeInLoop.PathToFile), path)
                .WithPropertyValue(nameof(ReadRangeInLoop.NameList), "Data")
                .WithPropertyValue(nameof(ReadRangeInLoop.Range), "A1:B10")
                .WithPropertyValue(nameof(ReadRangeInLoop.NumberRowsInOutput), 2)
                .WithPropertyExpression(nameof(ReadRangeInLoop.DataTable), "table")
                .WithPropertyExpression(nameof(ReadRangeInLoop.Counter), "n")
                .Do(b => b
                    .WithStep<WriteLog>().WithPropertyExpression(nameof(WriteLog.Text),
                        "n + \": \" + string.Join(\";\", table.Rows.Cast<System.Data.DataRow>().Select(r => r[\"Name\"] + \"=\" + r[\"Qty\"]))")
                    .WithStep<AppendRange>()
                        .WithPropertyValue(nameof(AppendRange.PathToFile), path)
                        .WithPropertyValue(nameof(AppendRange.NameList), "Out")
                        .WithPropertyExpression(nameof(AppendRange.DataTable), "table")
                        .WithPropertyExpression(nameof(AppendRange.AddHeaders), "n == 1"))
            .Build();

        var run = await RobotRun.RunAsync(script);

        Assert.True(run.Errors.Count == 0, run.ToString());
        Assert.Equal(new[] { "1: apple=3;pear=5", "2: plum=7" }, run.Log);
        using var book = Book.Open(path);
        Assert.Equal(new[] { "Name|Qty", "apple|3", "pear|5", "plum|7" },
            book.Worksheet("Out").RowsUsed().Select(r => r.Cell(1).GetString() + "|" + r.Cell(2).GetString()));
    }

    [Fact]
    public async Task LoopOnMissingSheetFailsWithItsOwnErrorThatTryCatchCatches()
    {
        var script = new ScriptBuilder()
            .WithScriptVariables("caught", typeof(string))
            .Try()
                .Do(b => b.WithStep<ReadRangeInLoop>()
                    .WithPropertyValue(nameof(ReadRangeInLoop.PathToFile), Book.Create())
                    .WithPropertyValue(nameof(ReadRangeInLoop.NameList), "Missing"))
                .WithPropertyExpression(nameof(Catch.Message), "caught")
            .WithStep<WriteLog>().WithPropertyExpression(nameof(WriteLog.Text), "caught")
            .Build();

        var run = await RobotRun.RunAsync(script);

        Assert.True(run.Errors.Count == 0, run.ToString());
        Assert.StartsWith("Exception_SheetNotFound", Assert.Single(run.Log));
    }

    /// <summary> Pass 1 fails in InitializeLoop (missing sheet), pass 2 in the body at "pear"; both are caught. </summary>
    [Fact]
    public async Task LoopLeftEarlyStartsOverWhenEnteredAgain()
    {
        var script = new ScriptBuilder()
            .WithScriptVariables("table", typeof(DataTable))
            .WithScriptVariables("i", typeof(int))
            .For(1, 3).WithPropertyExpression(nameof(LoopFor.Index), "i")
                .Do(b => b.Try()
                    .Do(t => t.WithStep<ReadRangeInLoop>()
                        .WithPropertyValue(nameof(ReadRangeInLoop.PathToFile), Book.Create())
                        .WithPropertyExpression(nameof(ReadRangeInLoop.NameList), "i == 1 ? \"Missing\" : \"Data\"")
                        .WithPropertyValue(nameof(ReadRangeInLoop.Range), "A1:B4")
                        .WithPropertyValue(nameof(ReadRangeInLoop.NumberRowsInOutput), 1)
                        .WithPropertyExpression(nameof(ReadRangeInLoop.DataTable), "table")
                        .Do(l => l
                            .WithStep<WriteLog>().WithPropertyExpression(nameof(WriteLog.Text), "i + \": \" + table.Rows[0][\"Name\"]")
                            .If("i == 2 && (string)table.Rows[0][\"Name\"] == \"pear\"")
                                .Do(f => f.WithStep<ThrowException>().WithOption(0).WithPropertyValue(nameof(ThrowException.Text), "stop")))))
            .Build();

        var run = await RobotRun.RunAsync(script);

        Assert.True(run.Errors.Count == 0, run.ToString());
        Assert.Equal(new[] { "2: apple", "2: pear", "3: apple", "3: pear", "3: plum" }, run.Log);
    }

    [Fact]
    public async Task AppendToMissingSheetIsReported()
    {
        var script = new ScriptBuilder()
            .WithStep<AppendRange>()
                .WithPropertyValue(nameof(AppendRange.PathToFile), Book.Create())
                .WithPropertyValue(nameof(AppendRange.NameList), "Missing")
                .WithPropertyExpression(nameof(AppendRange.DataTable), "new System.Data.DataTable()")
            .Build();

        var run = await RobotRun.RunAsync(script);

        Assert.StartsWith("Exception_SheetNotFound", Assert.Single(run.Errors));
    }
}
