namespace WWFConverter.UIPathParser.ParsingResult
{
    public enum ParsingType
    {
        Project,
        Script
    }
}
