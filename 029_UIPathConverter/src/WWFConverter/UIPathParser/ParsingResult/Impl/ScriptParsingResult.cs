using UIPathConverter.UIPathStructure;

namespace WWFConverter.UIPathParser.ParsingResult.Impl
{
    public class ScriptParsingResult : AbstractParsingResult
    {
        internal ScriptParsingResult(UIPathParsingSettings settings) : base(settings)
        {
        }

        public override ParsingType Type => ParsingType.Script;

        internal UIPathScript UIPathScript { get; private set; }

        internal async Task ParseAsync(string path)
        {
            UIPathScript = await UIPathScript.ParseAsync(path, this);
            CalculateStats(new[] { UIPathScript });
        }
    }
}
