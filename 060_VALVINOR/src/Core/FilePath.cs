namespace VALVINOR.Core
{
    /// <summary> A script parameter or value that holds the path of a file. </summary>
    public class FilePath
    {
        public FilePath(string path)
        {
            Path = path;
        }

        public string Path { get; set; }

        public override string ToString() => Path;
    }

    /// <summary> A script parameter or value that holds the path of a folder. </summary>
    public class DirectoryPath
    {
        public string Path { get; set; }

        public override string ToString() => Path;
    }
}
