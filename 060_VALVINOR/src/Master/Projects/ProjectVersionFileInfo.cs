namespace VALVINOR.Master.Projects
{
    /// <summary>
    /// Identifies a project version file and where its extracted copy is cached.
    /// </summary>
    public class ProjectVersionFileInfo
    {
        public string FileId { get; set; }

        /// <summary>
        /// Path of the script to start, relative to the project folder.
        /// </summary>
        public string EntryPoint { get; set; }

        public string CacheFolderPath { get; set; }
    }
}
