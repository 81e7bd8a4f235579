namespace VALVINOR.IO.Compression
{
    /// <summary>
    /// Uninitialized is the default value and comes before NotSupported. Real formats start at
    /// value 2.
    /// </summary>
    public enum ArchiveFormat
    {
        /// <summary>
        /// Not initialized
        /// </summary>
        Uninitialized,

        /// <summary>
        /// Not supported
        /// </summary>
        NotSupported,

        /// <summary>
        /// PKZip archive
        /// </summary>
        PKZip,

        /// <summary>
        /// GZip archive
        /// </summary>
        GZip
    }
}
