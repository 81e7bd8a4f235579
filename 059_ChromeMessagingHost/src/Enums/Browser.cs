namespace ChromeMessagingHost.Enums
{
    /// <summary>
    /// List of available browsers
    /// </summary>
    internal enum Browser
    {
        /// <summary>
        /// Browser not found in Registry
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// Values follow declaration order, so Chrome=1, Firefox=2, Yandex=3. Reordering these
        /// would change any stored or passed numeric values.
        /// </summary>
        Chrome,
        Firefox,
        Yandex,
    }
}
