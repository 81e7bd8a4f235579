using System.Text;
using iTextSharp.text.pdf.parser;

namespace Activities.PDF
{
    /// <summary>
    /// Text in the order it is drawn, like SimpleTextExtractionStrategy, but without measuring the
    /// gaps against the width of a space: pieces on one line are joined as they are and only a
    /// change of baseline starts a new line.
    /// </summary>
    public class SimpleTextExtractionStrategyWithoutChekWidth : ITextExtractionStrategy
    {
        private readonly StringBuilder _result = new();
        private TextRenderInfo? _last;

        public void RenderText(TextRenderInfo renderInfo)
        {
            if (_last != null && Math.Abs(renderInfo.GetBaseline().GetStartPoint()[Vector.I2] - _last.GetBaseline().GetStartPoint()[Vector.I2]) > 1)
            {
                _result.Append('\n');
            }

            _result.Append(renderInfo.GetText());
            _last = renderInfo;
        }

        public string GetResultantText() => _result.ToString();
    }
}
