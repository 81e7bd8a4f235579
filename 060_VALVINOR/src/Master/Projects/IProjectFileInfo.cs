namespace VALVINOR.Master.Projects
{
    /// <summary>
    /// CompressedContent holds the project archive as bytes.
    /// </summary>
    public interface IProjectFileInfo
    {
        /// <summary>
        /// Project name.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// The compressed content of the project file.
        /// </summary>
        byte[] CompressedContent { get; }
    }
}
