using Activities.PDF;
using iTextSharp.text;
using iTextSharp.text.pdf;
using VALVINOR;

namespace DocumentActivities.Tests;

public class PdfTests
{
    /// <summary>Writes a PDF with one line of text per page.</summary>
    private static string WritePdf(params string[] pages)
    {
        var path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.IO.Path.GetRandomFileName() + ".pdf");
        using var stream = new FileStream(path, FileMode.Create);
        var document = new Document();
        PdfWriter.GetInstance(document, stream);
        document.Open();
        foreach (var text in pages)
        {
            document.NewPage();
            document.Add(new Paragraph(text));
        }
        document.Close();
        return path;
    }

    private static ScriptBuilder ReadPage(ScriptBuilder builder, string path, int pageIndex, string result) => builder
        .WithStep<ReadPDF>().WithOption(0)
            .WithPropertyValue(nameof(ReadPDF.Path), path)
            .WithPropertyValue(nameof(ReadPDF.PageIndex), pageIndex)
            .WithPropertyValue(nameof(ReadPDF.AddnewLine), true)
            .WithPropertyExpression(nameof(ReadPDF.Result), result);

    [Fact]
    public async Task ReadsSplitsCountsAndRendersPages()
    {
        var path = WritePdf("Page one", "Page two", "Page three");
        var splitPath = System.IO.Path.ChangeExtension(path, ".part.pdf");
        var imageFolder = Directory.CreateTempSubdirectory().FullName;

        var builder = new ScriptBuilder()
            .WithScriptVariables("page", typeof(string))
            .WithScriptVariables("all", typeof(string))
            .WithScriptVariables("count", typeof(int));
        builder = ReadPage(builder, path, 2, "page")
            .WithStep<SplitPDF>()
                .WithPropertyValue(nameof(SplitPDF.FromPdfPath), path)
                .WithPropertyValue(nameof(SplitPDF.ToPdfPath), splitPath)
                .WithPropertyValue(nameof(SplitPDF.Range), "3:2")
            .WithStep<CountPages>()
                .WithPropertyValue(nameof(CountPages.Path), splitPath)
                .WithPropertyExpression(nameof(CountPages.Result), "count")
            .WithStep<ConvertPDFasImage>()
                .WithPropertyValue(nameof(ConvertPDFasImage.Path), splitPath)
                .WithPropertyValue(nameof(ConvertPDFasImage.PathTo), imageFolder);
        var script = ReadPage(builder, splitPath, 0, "all").Build();

        var run = await RobotRun.RunAsync(script);

        Assert.True(run.Errors.Count == 0, run.ToString());
        Assert.Equal("Page two", run.Variables["page"]);
        Assert.Equal("2", run.Variables["count"]);
        Assert.Equal($"Page two{Environment.NewLine}Page three{Environment.NewLine}", run.Variables["all"]);
        Assert.Equal(new[] { "EVVIVIO PageImage1.png", "EVVIVIO PageImage2.png" },
            Directory.GetFiles(imageFolder).Select(System.IO.Path.GetFileName).Order());
    }

    [Fact]
    public async Task UnionInsertsTheSecondDocumentsPagesAndSavesTheResult()
    {
        var resultPath = System.IO.Path.Combine(Directory.CreateTempSubdirectory().FullName, "joined.pdf");
        var builder = new ScriptBuilder()
            .WithScriptVariables("all", typeof(string))
            .WithStep<UnionAllPDF>()
                .WithPropertyValue(nameof(UnionAllPDF.FirstPath), WritePdf("First one", "First two"))
                .WithPropertyValue(nameof(UnionAllPDF.FirstIndex), 2)
                .WithPropertyValue(nameof(UnionAllPDF.SecondPath), WritePdf("Second one", "Second two"))
                .WithPropertyValue(nameof(UnionAllPDF.ResultPath), resultPath);

        var run = await RobotRun.RunAsync(ReadPage(builder, resultPath, 0, "all").Build());

        Assert.True(run.Errors.Count == 0, run.ToString());
        Assert.Equal(string.Concat(new[] { "First one", "Second one", "Second two", "First two" }.Select(p => p + Environment.NewLine)), run.Variables["all"]);
    }

    [Fact]
    public async Task UnionIntoAFolderHoldingUnionPdfWithoutDigitsSavesUnion0()
    {
        var folder = Directory.CreateTempSubdirectory().FullName;
        File.Copy(WritePdf("Old"), System.IO.Path.Combine(folder, "Union.pdf"));
        var builder = new ScriptBuilder()
            .WithScriptVariables("all", typeof(string))
            .WithStep<UnionAllPDF>()
                .WithPropertyValue(nameof(UnionAllPDF.FirstPath), WritePdf("First"))
                .WithPropertyValue(nameof(UnionAllPDF.SecondPath), WritePdf("Second"))
                .WithPropertyValue(nameof(UnionAllPDF.ResultPath), folder);

        var run = await RobotRun.RunAsync(ReadPage(builder, System.IO.Path.Combine(folder, "Union0.pdf"), 0, "all").Build());

        Assert.True(run.Errors.Count == 0, run.ToString());
        Assert.Equal($"First{Environment.NewLine}Second{Environment.NewLine}", run.Variables["all"]);
    }

    [Fact]
    public async Task GetImagesSavesEachImageOfThePageOnce()
    {
        var path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.IO.Path.GetRandomFileName() + ".pdf");
        using (var stream = new FileStream(path, FileMode.Create))
        {
            var document = new Document();
            PdfWriter.GetInstance(document, stream);
            document.Open();
            foreach (var rgb in new byte[][] { [255, 0, 0], [0, 0, 255] })
            {
                // A raw RGB image, which the PDF holds Flate-compressed.
                document.NewPage();
                document.Add(Image.GetInstance(2, 2, 3, 8, Enumerable.Repeat(rgb, 4).SelectMany(b => b).ToArray()));
            }
            document.Close();
        }
        var folder = Directory.CreateTempSubdirectory().FullName;
        var script = new ScriptBuilder()
            .WithStep<GetImages>()
                .WithPropertyValue(nameof(GetImages.PDFPath), path)
                .WithPropertyValue(nameof(GetImages.PathTo), folder)
                .WithPropertyValue(nameof(GetImages.PageIndex), 2)
            .Build();

        var run = await RobotRun.RunAsync(script);

        Assert.True(run.Errors.Count == 0, run.ToString());
        using var saved = SixLabors.ImageSharp.Image.Load<SixLabors.ImageSharp.PixelFormats.Rgb24>(Assert.Single(Directory.GetFiles(folder)));
        Assert.True(saved[0, 0].B > 200 && saved[0, 0].R < 50, saved[0, 0].ToString());
    }

    [Fact]
    public void ImagesByFlateDecodeSkipsAnImageStoredWithoutAFilter()
    {
        using var written = new MemoryStream();
        var document = new Document();
        PdfWriter.GetInstance(document, written);
        document.Open();
        // Two raw RGB images, which the PDF holds Flate-compressed.
        foreach (var rgb in new byte[][] { [255, 0, 0], [0, 0, 255] })
        {
            document.Add(Image.GetInstance(2, 2, 3, 8, Enumerable.Repeat(rgb, 4).SelectMany(b => b).ToArray()));
        }
        document.Close();
        using var stream = new MemoryStream();
        var reader = new PdfReader(written.ToArray());
        var stamper = new PdfStamper(reader, stream);
        // The first image is stored again as its raw pixels: its stream has no /Filter entry.
        var image = Enumerable.Range(0, reader.XrefSize).Select(reader.GetPdfObject)
            .OfType<PrStream>().First(s => PdfName.Image.Equals(s.Get(PdfName.Subtype)));
        image.SetData(PdfReader.GetStreamBytes(image), false);
        stamper.Close();
        var pdfDocumentType = typeof(GetImages).Assembly.GetType("Activities.PDF.Core.PdfDocument")!;
        var pdf = Activator.CreateInstance(pdfDocumentType, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic, null, [stream.ToArray()], null);

        var images = (System.Collections.IList)pdfDocumentType
            .GetMethod("GetImagesbyFlateDecode", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)!
            .Invoke(pdf, null)!;

        Assert.Single(images);
    }

    [Fact]
    public async Task PageIndexPastTheEndIsReported()
    {
        var run = await RobotRun.RunAsync(ReadPage(new ScriptBuilder().WithScriptVariables("page", typeof(string)), WritePdf("Only page"), 2, "page").Build());

        Assert.Contains("Error! The received page index is out of the pages index array", Assert.Single(run.Errors));
    }
}
