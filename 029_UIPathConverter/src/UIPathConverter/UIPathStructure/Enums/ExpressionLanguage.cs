namespace UIPathConverter.UIPathStructure.Enums
{
    /// <summary>
    /// Language of the expressions in the workflows; Visual Basic ones are translated to C#.
    /// </summary>
    public enum ExpressionLanguage
    {
        VisualBasic,
        CSharp
    }
}
