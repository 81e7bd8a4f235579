using System.Data;
using Activities.Office.Word;
using CodeContractor.FeatureManagement;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using VALVINOR;
using VALVINOR.Core.Base;

namespace OfficeActivities.Tests;

public class WordTests
{
    private static Paragraph P(string text) => new(new Run(new Text(text)));

    private static TableRow Row(params string[] cells) => new(cells.Select(c => new TableCell(P(c))));

    /// <summary> A letter with a header, a 2x2 table and a closing line. </summary>
    private static string MakeLetter()
    {
        var path = Path.Combine(Directory.CreateTempSubdirectory("word").FullName, "letter.docx");
        using var doc = WordprocessingDocument.Create(path, WordprocessingDocumentType.Document);
        var main = doc.AddMainDocumentPart();
        var header = main.AddNewPart<HeaderPart>();
        header.Header = new Header(P("World header"));
        main.Document = new Document(new Body(
            P("Hello World"),
            new Table(new TableGrid(new GridColumn { Width = "2000" }, new GridColumn { Width = "2000" }), Row("Name", "Qty"), Row("Apple", "3")),
            P("End"),
            new SectionProperties(new HeaderReference { Type = HeaderFooterValues.Default, Id = main.GetIdOfPart(header) })));
        return path;
    }

    /// <summary> The current WordService path and, with the feature flags off, the older WordHelper path. </summary>
    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public async Task ReplacesWritesReadsFillsAndSaves(bool wordService)
    {
        RpaFeatureManager.SetTestManager(true, wordService
            ? new[] { Features.WordServiceNewVersion, Features.OldWordMethodDisabled, Features.WordInisdeConnectorProcess }
            : Array.Empty<Features>());
        var path = MakeLetter();
        var script = new ScriptBuilder()
            .WithScriptVariables("text", typeof(string))
            .WithScriptVariables("tables", typeof(List<DataTable>))
            .WithStep<ReplaceText>().WithPropertyValue(nameof(ReplaceText.WordFilePath), path)
                .WithPropertyValue(nameof(ReplaceText.OldValue), "World").WithPropertyValue(nameof(ReplaceText.NewValue), "RobotRun")
            .WithStep<WriteText>().WithPropertyValue(nameof(WriteText.WordFilePath), path)
                .WithPropertyValue(nameof(WriteText.Text), " Bye").WithPropertyValue(nameof(WriteText.Rewrite), false)
            .WithStep<ReadText>().WithPropertyValue(nameof(ReadText.WordFilePath), path)
                .WithPropertyValue(nameof(ReadText.AddNumbering), true).WithPropertyExpression(nameof(ReadText.Text), "text")
            .WithStep<FillTables>().WithPropertyValue(nameof(FillTables.WordFilePath), path)
                .WithPropertyExpression(nameof(FillTables.Tables), "new List<DataTable> { new DataTable { Columns = { \"A\", \"B\" }, Rows = { { \"Name\", \"Qty\" }, { \"Pear\", \"5\" }, { \"Plum\", \"7\" } } } }")
            .WithStep<ReadTables>().WithPropertyValue(nameof(ReadTables.WordFilePath), path)
                .WithPropertyExpression(nameof(ReadTables.Result), "tables")
            .WithStep<WordSaveAs>().WithPropertyValue(nameof(WordSaveAs.WordFilePath), path)
                .WithPropertyValue(nameof(WordSaveAs.NewName), Path.Combine(Path.GetDirectoryName(path)!, "copy"))
                .WithPropertyValue(nameof(WordSaveAs.SaveFormat), WordSaveFormat.Text)
            .WithStep<WriteLog>().WithPropertyExpression(nameof(WriteLog.Text), "tables[0].Rows.Count + \" \" + tables[0].Rows[2][0] + \" \" + tables[0].Rows[2][1]")
            .Build();

        var run = await RobotRun.RunAsync(script);

        Assert.True(run.Errors.Count == 0, run.ToString());
        var nl = Environment.NewLine;
        Assert.Equal($"Hello RobotRun{nl}Name{nl}Qty{nl}Apple{nl}3{nl}End Bye{nl}", run.Variables["text"]);
        Assert.Equal("3 Plum 7", Assert.Single(run.Log));
        Assert.StartsWith("Hello RobotRun\r\n", File.ReadAllText(Path.Combine(Path.GetDirectoryName(path)!, "copy.txt")));
        using var saved = WordprocessingDocument.Open(path, false);
        Assert.Equal("RobotRun header", saved.MainDocumentPart!.HeaderParts.Single().Header.InnerText);
    }

    [Fact]
    public async Task ReadingAMissingFileFails()
    {
        var script = new ScriptBuilder()
            .WithStep<ReadText>().WithPropertyValue(nameof(ReadText.WordFilePath), Path.Combine(Path.GetTempPath(), "no-such-letter.docx"))
            .Build();

        var run = await RobotRun.RunAsync(script);

        // Resources.FileNotFoundException: the designer's Russian text "Файл не найден" (File not found).
        Assert.StartsWith("Файл не найден", Assert.Single(run.Errors));
    }
}
