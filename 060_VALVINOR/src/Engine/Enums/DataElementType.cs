namespace VALVINOR.Engine.Enums
{
    /// <summary>
    /// Kind of a context element.
    /// </summary>
    public enum DataElementType
    {
        Simple
    }
}
