namespace VALVINOR.Master.Projects
{
    /// <summary>
    /// A project version archive downloaded from the Master server; FileData is the archive in BASE64.
    /// </summary>
    public class ProjectVersionFile
    {
        public string FileData { get; set; }
    }
}
