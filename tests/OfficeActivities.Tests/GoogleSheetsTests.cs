using System.Data;
using System.Security.Cryptography;
using Activities.GoogleSheets;
using Activities.GoogleSheets.Core;
using ClosedXML.Excel;
using GoogleSheetsStandIn;
using Newtonsoft.Json;
using VALVINOR;
using VALVINOR.Core.Base;

namespace OfficeActivities.Tests;

/// <summary>
/// Runs against the Sheets API stand-in on 127.0.0.1 (GOOGLE_SHEETS_BASE_URI), signed in with a
/// service-account key made here whose token_uri is the stand-in's.
/// </summary>
public sealed class GoogleSheetsTests : IAsyncLifetime
{
    private SheetsStandIn _api;
    private readonly XLWorkbook _book = new();
    private readonly string _credential = Path.Combine(Directory.CreateTempSubdirectory("sheets").FullName, "key.json");

    public async Task InitializeAsync()
    {
        _api = await SheetsStandIn.StartAsync();
        Environment.SetEnvironmentVariable("GOOGLE_SHEETS_BASE_URI", _api.BaseUri);
        var sales = _book.AddWorksheet("Sales");
        sales.Cell("A1").Value = "Name";
        sales.Cell("B1").Value = "Qty";
        sales.Cell("A2").Value = "Apple";
        sales.Cell("B2").Value = 3;
        sales.Cell("B3").FormulaA1 = "B2*2";
        _book.AddWorksheet("Notes");
        _api.Spreadsheets["book-1"] = _book;
        File.WriteAllText(_credential, JsonConvert.SerializeObject(new
        {
            type = "service_account", client_email = "robot@example.iam.gserviceaccount.com", private_key_id = "1",
            private_key = RSA.Create(2048).ExportPkcs8PrivateKeyPem(), token_uri = _api.BaseUri + "token",
        }));
    }

    public async Task DisposeAsync() => await _api.DisposeAsync();

    private ScriptBuilder Start() => new ScriptBuilder()
        .WithScriptVariables("sheets", typeof(GoogleSheetsService))
        .WithStep<StartService>()
            .WithPropertyValue(nameof(StartService.CredentialPath), _credential)
            .WithPropertyValue(nameof(StartService.SpreadsheetId), "book-1")
            .WithPropertyExpression(nameof(StartService.Result), "sheets");

    [Fact]
    public async Task ReadsWritesColoursAndClearsCells()
    {
        var script = Start()
            .WithScriptVariables("names", typeof(List<string>))
            .WithScriptVariables("total", typeof(string))
            .WithScriptVariables("table", typeof(DataTable))
            .WithStep<GetSheetNames>().WithPropertyExpression(nameof(GetSheetNames.Service), "sheets")
                .WithPropertyExpression(nameof(GetSheetNames.Result), "names")
            .WithStep<WriteCell>().WithPropertyExpression(nameof(WriteCell.Service), "sheets")
                .WithPropertyValue(nameof(WriteCell.SheetName), "Sales").WithPropertyValue(nameof(WriteCell.Cell), "C2")
                .WithPropertyValue(nameof(WriteCell.Value), "=B2+B3").WithPropertyValue(nameof(WriteCell.IsFormula), true)
            .WithStep<ReadCell>().WithPropertyExpression(nameof(ReadCell.Service), "sheets")
                .WithPropertyValue(nameof(ReadCell.SheetName), "Sales").WithPropertyValue(nameof(ReadCell.Cell), "C2")
                .WithPropertyExpression(nameof(ReadCell.Result), "total")
            .WithStep<ReadRange>().WithPropertyExpression(nameof(ReadRange.Service), "sheets")
                .WithPropertyValue(nameof(ReadRange.SheetName), "Sales").WithPropertyValue(nameof(ReadRange.Range), "A1:B3")
                .WithPropertyExpression(nameof(ReadRange.Result), "table")
            .WithStep<WriteRange>().WithPropertyExpression(nameof(WriteRange.Service), "sheets")
                .WithPropertyValue(nameof(WriteRange.SheetName), "Notes").WithPropertyValue(nameof(WriteRange.StartingCell), "B2")
                .WithPropertyExpression(nameof(WriteRange.DataTable), "table")
            .WithStep<SetBackgroundColorOfRange>().WithPropertyExpression(nameof(SetBackgroundColorOfRange.Service), "sheets")
                .WithPropertyValue(nameof(SetBackgroundColorOfRange.SheetName), "Sales").WithPropertyValue(nameof(SetBackgroundColorOfRange.Range), "A1:B1")
                .WithPropertyValue(nameof(SetBackgroundColorOfRange.Color), "#FF0000")
            .WithStep<ClearRange>().WithPropertyExpression(nameof(ClearRange.Service), "sheets")
                .WithPropertyValue(nameof(ClearRange.SheetName), "Sales").WithPropertyValue(nameof(ClearRange.Range), "A2:A2")
            .WithStep<StopService>().WithPropertyExpression(nameof(StopService.Service), "sheets")
            .WithStep<WriteLog>().WithPropertyExpression(nameof(WriteLog.Text),
                "string.Join(\",\", names) + \" \" + total + \" \" + table.Rows.Count + \" \" + table.Rows[1][\"Name\"] + \"|\" + table.Rows[1][\"Qty\"]")
            .Build();

        var run = await RobotRun.RunAsync(script);

        Assert.True(run.Errors.Count == 0, run.ToString());
        Assert.Equal("Sales,Notes 9 2 |6", Assert.Single(run.Log));
        var notes = _book.Worksheet("Notes");
        Assert.Equal(new[] { "Name", "Qty", "Apple", "3", "", "6" }, new[] { "B2", "C2", "B3", "C3", "B4", "C4" }.Select(a => notes.Cell(a).GetString()));
        var sales = _book.Worksheet("Sales");
        Assert.Equal(XLColor.FromArgb(255, 0, 0), sales.Cell("B1").Style.Fill.BackgroundColor);
        Assert.True(sales.Cell("A2").IsEmpty());
    }

    [Fact]
    public async Task ABadCellAddressIsReported()
    {
        var script = Start()
            .WithStep<ReadCell>().WithPropertyExpression(nameof(ReadCell.Service), "sheets")
                .WithPropertyValue(nameof(ReadCell.SheetName), "Sales").WithPropertyValue(nameof(ReadCell.Cell), "ZZ")
            .Build();

        var run = await RobotRun.RunAsync(script);

        Assert.Contains("Unable to parse range: 'Sales'!ZZ", Assert.Single(run.Errors));
    }
}
