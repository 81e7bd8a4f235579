namespace Web.Core
{
    /// <summary>
    /// The browser a web provider or launcher works with.
    /// </summary>
    public enum BrowserType
    {
        Chrome,
        Firefox,
        Yandex
    }
}
