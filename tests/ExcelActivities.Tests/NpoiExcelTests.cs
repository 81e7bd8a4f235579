using System.Data;
using Activities.CommonExcel;
using Activities.Office.Excel;
using VALVINOR;
using VALVINOR.Core.Base;

namespace ExcelActivities.Tests;

/// <summary> 037 (NPOI) activities on a workbook opened and closed by 024's OpenWorkbook/CloseWorkbook. </summary>
public class NpoiExcelTests
{
    [Fact]
    public async Task WritesReadsRowsAndSheetsThenCloseSavesTheFile()
    {
        var path = Book.Create();
        var script = new ScriptBuilder()
            .WithScriptVariables("wb", typeof(CommonExcelWorkbook))
            .WithScriptVariables("table", typeof(DataTable))
            .WithScriptVariables("cell", typeof(string))
            .WithScriptVariables("sheets", typeof(List<string>))
            .WithStep<OpenWorkbook>()
                .WithPropertyValue(nameof(OpenWorkbook.PathToFile), path)
                .WithPropertyExpression(nameof(OpenWorkbook.Workbook), "wb")
            .WithStep<WriteCell>().WithOption(0)
                .WithPropertyExpression(nameof(WriteCell.FileName), "wb")
                .WithPropertyValue(nameof(WriteCell.SheetName), "Data")
                .WithPropertyValue(nameof(WriteCell.Address), "C2")
                .WithPropertyValue(nameof(WriteCell.IsFormula), true)
                .WithPropertyValue(nameof(WriteCell.Value), "B2*2")
            .WithStep<ReadCell>().WithOption(0)
                .WithPropertyExpression(nameof(ReadCell.FileName), "wb")
                .WithPropertyValue(nameof(ReadCell.SheetName), "Data")
                .WithPropertyValue(nameof(ReadCell.Cell), "C2")
                .WithPropertyExpression(nameof(ReadCell.Result), "cell")
            .WithStep<WriteLog>().WithPropertyExpression(nameof(WriteLog.Text), "cell")
            .WithStep<AddDeleteRow>().WithOption(1)
                .WithPropertyExpression(nameof(AddDeleteRow.FileName), "wb")
                .WithPropertyValue(nameof(AddDeleteRow.SheetName), "Data")
                .WithPropertyValue(nameof(AddDeleteRow.Row), 3)
            .WithStep<ReadRange>()
                .WithPropertyExpression(nameof(ReadRange.FileName), "wb")
                .WithPropertyValue(nameof(ReadRange.SheetName), "Data")
                .WithPropertyValue(nameof(ReadRange.Range), "A1:C3")
                .WithPropertyExpression(nameof(ReadRange.Result), "table")
            .WithStep<WriteLog>().WithPropertyExpression(nameof(WriteLog.Text),
                "string.Join(\";\", table.Rows.Cast<System.Data.DataRow>().Select(r => string.Join(\"|\", r.ItemArray)))")
            .WithStep<AddSheet>()
                .WithPropertyExpression(nameof(AddSheet.FileName), "wb")
                .WithPropertyValue(nameof(AddSheet.SheetName), "Extra")
            .WithStep<GetSheetsNames>()
                .WithPropertyExpression(nameof(GetSheetsNames.FileName), "wb")
                .WithPropertyExpression(nameof(GetSheetsNames.Result), "sheets")
            .WithStep<WriteLog>().WithPropertyExpression(nameof(WriteLog.Text), "string.Join(\",\", sheets)")
            .WithStep<CloseWorkbook>().WithPropertyExpression(nameof(CloseWorkbook.Workbook), "wb")
            .Build();

        var run = await RobotRun.RunAsync(script);

        Assert.True(run.Errors.Count == 0, run.ToString());
        Assert.Equal(new[] { "6", "apple|3|6;plum|7|", "Data,Out,Extra" }, run.Log);
        using var book = Book.Open(path);
        Assert.Equal(new[] { "Data", "Out", "Extra" }, book.Worksheets.Select(s => s.Name));
        Assert.Equal("B2*2", book.Worksheet("Data").Cell("C2").FormulaA1);
        Assert.Equal("plum", book.Worksheet("Data").Cell("A3").GetString());
    }

    [Fact]
    public async Task RenameOnAnOpenWorkbookIsKeptAtClose()
    {
        var path = Book.Create();
        var script = new ScriptBuilder()
            .WithScriptVariables("wb", typeof(CommonExcelWorkbook))
            .WithStep<OpenWorkbook>()
                .WithPropertyValue(nameof(OpenWorkbook.PathToFile), path)
                .WithPropertyExpression(nameof(OpenWorkbook.Workbook), "wb")
            .WithStep<RenameSheet>()
                .WithPropertyExpression(nameof(RenameSheet.FileName), "wb")
                .WithPropertyValue(nameof(RenameSheet.OldName), "Data")
                .WithPropertyValue(nameof(RenameSheet.NewName), "Stock")
            .WithStep<CloseWorkbook>().WithPropertyExpression(nameof(CloseWorkbook.Workbook), "wb")
            .Build();

        var run = await RobotRun.RunAsync(script);

        Assert.True(run.Errors.Count == 0, run.ToString());
        using var book = Book.Open(path);
        Assert.Equal(new[] { "Stock", "Out" }, book.Worksheets.Select(s => s.Name));
        Assert.Equal("plum", book.Worksheet("Stock").Cell("A4").GetString());
    }

    [Fact]
    public async Task MissingSheetIsReported()
    {
        var script = new ScriptBuilder()
            .WithScriptVariables("cell", typeof(string))
            .WithStep<ReadCell>().WithOption(0)
                .WithPropertyValue(nameof(ReadCell.FileName), Book.Create())
                .WithPropertyValue(nameof(ReadCell.SheetName), "Missing")
                .WithPropertyValue(nameof(ReadCell.Cell), "A1")
                .WithPropertyExpression(nameof(ReadCell.Result), "cell")
            .Build();

        var run = await RobotRun.RunAsync(script);

        Assert.StartsWith("Exception_SheetNotFound", Assert.Single(run.Errors));
    }
}

/// <summary> Studio's check of CloseWorkbook: only a variable can hold the workbook to close. </summary>
public class CloseWorkbookValidationTests
{
    [Theory]
    [InlineData("wb", false)]
    [InlineData("\"book.xlsx\"", true)]
    [InlineData("@path", true)]
    [InlineData(" ", true)]
    public void OnlyAVariableIsAccepted(string expression, bool invalid)
    {
        var value = new VALVINOR.Logic.StepPropertyValue(new VALVINOR.Core.Property(typeof(CloseWorkbook).GetProperty(nameof(CloseWorkbook.Workbook))!))
        {
            Expression = expression
        };

        var errors = new CloseWorkbook().Validate(new[] { value }).ToList();

        Assert.Equal(invalid, errors.Count == 1);
    }
}
