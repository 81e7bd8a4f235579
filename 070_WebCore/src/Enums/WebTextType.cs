namespace Web.Core.Enums
{
    /// <summary>
    /// Which text of an element 056 GetText reads.
    /// </summary>
    public enum WebTextType
    {
        InnerText,
        Text
    }
}
