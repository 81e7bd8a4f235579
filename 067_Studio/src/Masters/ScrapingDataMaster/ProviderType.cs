namespace Studio.Enums
{
    /// <summary>Where the scraping master picks its elements: a desktop application or a web page.</summary>
    public enum ProviderType
    {
        Desktop,
        Web
    }
}
