// Stands for iTextSharp.text.pdf.parser (iTextSharp 5): PdfTextExtractor, its text extraction
// strategies and TextRenderInfo with its baseline (LineSegment, Vector). The page is copied out of
// the iTextSharp.LGPLv2.Core reader and its letters are read with PdfPig, then handed to the
// strategy one by one as iText's render listener gets them.
using System.Text;

namespace iTextSharp.text.pdf.parser
{
    /// <summary>One piece of text shown on the page, with its baseline.</summary>
    public sealed class TextRenderInfo
    {
        private readonly string _text;
        private readonly LineSegment _baseline;
        private readonly double _singleSpaceWidth;

        public TextRenderInfo(string text, double startX, double endX, double baselineY, double singleSpaceWidth)
        {
            _text = text;
            _baseline = new LineSegment(new Vector(startX, baselineY, 1), new Vector(endX, baselineY, 1));
            _singleSpaceWidth = singleSpaceWidth;
        }

        public string GetText() => _text;
        public LineSegment GetBaseline() => _baseline;
        public double GetSingleSpaceWidth() => _singleSpaceWidth;
    }

    /// <summary>A line on the page from one point to another.</summary>
    public class LineSegment
    {
        private readonly Vector _startPoint;
        private readonly Vector _endPoint;

        public LineSegment(Vector startPoint, Vector endPoint)
        {
            _startPoint = startPoint;
            _endPoint = endPoint;
        }

        public Vector GetStartPoint() => _startPoint;
        public Vector GetEndPoint() => _endPoint;
    }

    /// <summary>A point on the page: [I1] is x, [I2] is y, [I3] is z (1 for points). iText keeps floats; here they stay doubles.</summary>
    public class Vector
    {
        public const int I1 = 0;
        public const int I2 = 1;
        public const int I3 = 2;

        private readonly double[] _values;

        public Vector(double x, double y, double z) => _values = new[] { x, y, z };

        public double this[int index] => _values[index];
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
                if (Math.Abs(renderInfo.GetBaseline().GetStartPoint()[Vector.I2] - _last.GetBaseline().GetStartPoint()[Vector.I2]) > 1)
                {
                    _result.Append('\n');
                }
                else if (renderInfo.GetBaseline().GetStartPoint()[Vector.I1] - _last.GetBaseline().GetEndPoint()[Vector.I1] > renderInfo.GetSingleSpaceWidth() / 2
                         && !renderInfo.GetText().StartsWith(' ') && !_last.GetText().EndsWith(' '))
                {
                    _result.Append(' ');
                }
            }

            _result.Append(renderInfo.GetText());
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
            foreach (var chunk in _chunks.OrderByDescending(c => Math.Round(c.GetBaseline().GetStartPoint()[Vector.I2])).ThenBy(c => c.GetBaseline().GetStartPoint()[Vector.I1]))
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
