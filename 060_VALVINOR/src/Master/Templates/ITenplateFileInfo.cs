namespace VALVINOR.Master.Templates
{
    /// <summary>
    /// The content is zip-compressed bytes, unlike IProjectFileInfo.
    /// </summary>
    public interface ITenplateFileInfo
    {
        /// <summary>
        /// Template name.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// The content of the template file compressed to Zip.
        /// </summary>
        byte[] ZipCompressedContent { get; }
    }
}
