namespace VALVINOR.Enums
{
    /// <summary>
    /// Tells whether a step property holds a literal value, an expression, or an XPath.
    /// </summary>
    public enum StepPropertyValueDataType
    {
        Value,

        Expression,

        XPath
    }
}
