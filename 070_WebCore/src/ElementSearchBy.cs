namespace Web.Core
{
    /// <summary>
    /// How a search string finds an element; the name is sent to the browser extension as is.
    /// </summary>
    public enum ElementSearchBy
    {
        XPath,
        CSS,
        Text,
        JS
    }
}
