namespace VALVINOR.Enums
{
    /// <summary>
    /// NotSet is the default value, so an unassigned field reads as neither file nor directory.
    /// </summary>
    public enum FileType
    {
        NotSet,

        File,

        Directory,

        /// <summary>
        /// Either a file or a directory; the chooser offers both.
        /// </summary>
        All,

        Other,

        Any,
        None,
        Folder,
        XLSX,
        SaveAndOpen,
        Excel,
        SaveFile,
        Source,
        AllWord,
        UnknownType,
        Image,
        pdf,
        Script,
        Open,
    }
}
