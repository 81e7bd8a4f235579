// Stands for iTextSharp.text.pdf.parser (iTextSharp 5): PdfTextExtractor and its text extraction
// strategies. The page is copied out of the iTextSharp.LGPLv2.Core reader and its letters are
// read with PdfPig, then handed to the strategy one by one as iText's render listener gets them.
using System.Text;

namespace iTextSharp.text.pdf.parser
{
    /// <summary>One piece of text shown on the page, with its baseline.</summary>
    public sealed class TextRenderInfo
    {
        public TextRenderInfo(string text, double startX, double endX, double baselineY, double singleSpaceWidth)
        {
            Text = text;
            StartX = startX;
            EndX = endX;
            BaselineY = baselineY;
            SingleSpaceWidth = singleSpaceWidth;
        }

        public string Text { get; }
        public double StartX { get; }
        public double EndX { get; }
        public double BaselineY { get; }
        public double SingleSpaceWidth { get; }

        public string GetText() => Text;
        public double GetSingleSpaceWidth() => SingleSpaceWidth;
    }

    public interface ITextExtractionStrategy
    {
        void RenderText(TextRenderInfo renderInfo);

        string GetResultantText();
    }

    /// <summary>
    /// Text in the order it is drawn: a new line when the baseline changes, a space when the gap
    /// to the last piece is more than half a space wide.
    /// </summary>
    public class SimpleTextExtractionStrategy : ITextExtractionStrategy
    {
        private readonly StringBuilder _result = new();
        private TextRenderInfo? _last;

        public virtual void RenderText(TextRenderInfo renderInfo)
        {
            if (_last != null)
            {
                if (Math.Abs(renderInfo.BaselineY - _last.BaselineY) > 1)
                {
                    _result.Append('\n');
                }
                else if (renderInfo.StartX - _last.EndX > renderInfo.GetSingleSpaceWidth() / 2
                         && !renderInfo.Text.StartsWith(' ') && !_last.Text.EndsWith(' '))
                {
                    _result.Append(' ');
                }
            }

            _result.Append(renderInfo.Text);
            _last = renderInfo;
        }

        public virtual string GetResultantText() => _result.ToString();
    }

    /// <summary>
    /// Text in reading order: pieces sorted top to bottom, then left to right, before joining.
    /// </summary>
    public class LocationTextExtractionStrategy : ITextExtractionStrategy
    {
        private readonly List<TextRenderInfo> _chunks = new();

        public virtual void RenderText(TextRenderInfo renderInfo) => _chunks.Add(renderInfo);

        public virtual string GetResultantText()
        {
            var simple = new SimpleTextExtractionStrategy();
            foreach (var chunk in _chunks.OrderByDescending(c => Math.Round(c.BaselineY)).ThenBy(c => c.StartX))
            {
                simple.RenderText(chunk);
            }

            return simple.GetResultantText();
        }
    }

    public static class PdfTextExtractor
    {
        /// <summary>Text of one page, numbered from 1.</summary>
        public static string GetTextFromPage(PdfReader reader, int pageNumber, ITextExtractionStrategy strategy)
        {
            using var pageStream = new MemoryStream();
            var document = new Document();
            var copy = new PdfCopy(document, pageStream);
            document.Open();
            copy.AddPage(copy.GetImportedPage(reader, pageNumber));
            document.Close();

            using var pdf = UglyToad.PdfPig.PdfDocument.Open(pageStream.ToArray());
            foreach (var letter in pdf.GetPage(1).Letters)
            {
                strategy.RenderText(new TextRenderInfo(
                    letter.Value,
                    letter.StartBaseLine.X,
                    letter.EndBaseLine.X,
                    letter.StartBaseLine.Y,
                    // The width of a space is taken as a quarter of the font size.
                    letter.PointSize / 4));
            }

            return strategy.GetResultantText();
        }
    }
}
