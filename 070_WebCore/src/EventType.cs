namespace Web.Core
{
    /// <summary>
    /// Kind of a page event caught by the browser extension; parsed from its "eventType" name.
    /// </summary>
    public enum EventType
    {
        ClickElement,
        ElementFocus,
        TypeIntoElement
    }
}
