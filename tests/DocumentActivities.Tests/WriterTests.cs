using System.Data;
using System.IO.Abstractions;
using Activities.OpenOffice.Writer;
using Activities.OpenOffice.Writer.Types;
using VALVINOR;
using VALVINOR.Core.Base;

namespace DocumentActivities.Tests;

public class WriterTests
{
    [Fact]
    public async Task ReadsTextAndTablesThenWritesAndSaves()
    {
        var path = OdfFile.Create(".odt", "application/vnd.oasis.opendocument.text",
            "<office:text><text:p>Hello</text:p><text:p>World<text:s text:c=\"2\"/>!</text:p>" +
            "<table:table table:name=\"T1\"><table:table-column table:number-columns-repeated=\"2\"/>" +
            "<table:table-row><table:table-cell><text:p>Name</text:p></table:table-cell><table:table-cell><text:p>Qty</text:p></table:table-cell></table:table-row>" +
            "<table:table-row><table:table-cell><text:p>Apple</text:p></table:table-cell><table:table-cell><text:p>3</text:p></table:table-cell></table:table-row>" +
            "</table:table></office:text>");

        var script = new ScriptBuilder()
            .WithScriptVariables("doc", typeof(WriterDocument))
            .WithScriptVariables("text", typeof(string))
            .WithScriptVariables("tables", typeof(List<DataTable>))
            .WithStep<ConnectWriterActivity>()
                .WithPropertyValue(nameof(ConnectWriterActivity.FileName), path)
                .WithPropertyExpression(nameof(ConnectWriterActivity.Result), "doc")
            .WithStep<ReadDocumentActivity>()
                .WithPropertyExpression(nameof(ReadDocumentActivity.Document), "doc")
                .WithPropertyExpression(nameof(ReadDocumentActivity.Result), "text")
            .WithStep<ReadTablesActivity>()
                .WithPropertyExpression(nameof(ReadTablesActivity.Document), "doc")
                .WithPropertyExpression(nameof(ReadTablesActivity.Result), "tables")
            .WithStep<WriteLog>().WithPropertyExpression(nameof(WriteLog.Text), "tables[0].TableName + \" \" + tables[0].Rows[0][\"Name\"] + \" \" + tables[0].Rows[0][\"Qty\"]")
            .WithStep<WriteDocumentActivity>()
                .WithPropertyExpression(nameof(WriteDocumentActivity.Document), "doc")
                .WithPropertyValue(nameof(WriteDocumentActivity.InputText), "New text")
            .WithStep<WriteTablesActivity>()
                .WithPropertyExpression(nameof(WriteTablesActivity.Document), "doc")
                .WithPropertyExpression(nameof(WriteTablesActivity.InputDataTables), "tables")
            .WithStep<SaveDocumentActivity>().WithPropertyExpression(nameof(SaveDocumentActivity.Document), "doc")
            .Build();

        var run = await RobotRun.RunAsync(script);

        Assert.True(run.Errors.Count == 0, run.ToString());
        Assert.Equal($"Hello{Environment.NewLine}World  !", run.Variables["text"]);
        Assert.Equal("T1 Apple 3", Assert.Single(run.Log));
        var saved = new WriterDocument(new FileSystem(), path);
        Assert.Equal("New text", saved.ReadAllText());
        Assert.Equal(new[] { "Apple", "Apple" }, saved.GetAllDataTables().Select(t => t.Rows[0]["Name"]));
    }

    [Fact]
    public async Task MissingFileIsReported()
    {
        var script = new ScriptBuilder()
            .WithStep<ConnectWriterActivity>()
                .WithPropertyValue(nameof(ConnectWriterActivity.FileName), Path.Combine(Path.GetTempPath(), "no-such-document.odt"))
            .Build();

        var run = await RobotRun.RunAsync(script);

        Assert.StartsWith("Could not find file", Assert.Single(run.Errors));
    }
}
