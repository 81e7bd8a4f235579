namespace VALVINOR.Enums
{
    /// <summary>
    /// Tells whether a step property holds a literal value, an expression, or an XPath.
    /// </summary>
    public enum StepPropertyValueDataType
    {
        Value,

        Expression,

        XPath,

        /// <summary>
        /// The value can only be edited in the full editor, not inline.
        /// </summary>
        Blocked,

        /// <summary>
        /// The value is a script; it is edited in the full editor only.
        /// </summary>
        PixieScript
    }
}
