/*
 * Turns a robot project into a script path on disk. Archive bytes are read from a file or decoded
 * from Base64, depending on who started the robot. They are written into a per-starter temporary
 * folder that is emptied first, extracted beside it under a unique name, and the entry script is
 * then searched for by file name in the chosen project folder. For uncompressed projects the entry
 * point is simply joined to the project file's folder.
 */
namespace Robot.Core
{
    using System;
    using System.IO;
    using System.Linq;
    using Robot.Core.Impl.SerializationTypes;

    public static class DataProvider
    {
        public const string EvvivioProjectExtension = "pixproj";
        public const string EvvivioProjectExtensionWithDot = ".pixproj";

        /// <summary>
        /// Index 0 is the project extension and index 1 the archive extension;
        /// GetUniqueDirectoryAndFilename and EntryPointExtractor both index into this array.
        /// </summary>
        public static readonly string[] EvvivioProjectExtensions = { EvvivioProjectExtension, "zip" };
        /// <summary>
        /// The Runner root is used when RobotStartedBy is Runner and the Agent root otherwise; the
        /// chosen root is emptied at the start of each PrepareDirectoryAndExtractFiles call.
        /// </summary>
        public static readonly string AppDataAgentPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "EVVIVIO", "EVVIVIO Agent", "tmp");
        public static readonly string AppDataRunnerPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "EVVIVIO", "Runner", "tmp");

        public static byte[] GetCompressedData(string pathToFile, RobotStartedBy robotStartedBy)
        {
            // For Runner, pathToFile is a file whose bytes are read; for any other starter the
            // same string must be the archive itself in Base64, or FromBase64String throws
            // FormatException.
            return robotStartedBy == RobotStartedBy.Runner ? File.ReadAllBytes(pathToFile) : Convert.FromBase64String(pathToFile);
        }

        public static string GetEntryFilePath(string pathToFile, string entryPoint)
        {
            var projectDirectory = Path.GetDirectoryName(pathToFile);
            // GetDirectoryName gives null for a root path or null input, while a bare file name
            // gives an empty string and passes. Example: C:\proj\app.proj with entry Main.x gives
            // C:\proj\Main.x.
            if (projectDirectory == null)
            {
                throw new ArgumentOutOfRangeException(nameof(pathToFile), pathToFile, "Must be an absolute path");
            }

            return Path.Combine(projectDirectory, entryPoint);
        }

        public static void PrepareCompressedData(byte[] archiveFile, string entryPoint, RobotStartedBy robotStartedBy, out string entryFilePath)
        {
            var projectDirectory = PrepareDirectoryAndExtractFiles(archiveFile, robotStartedBy);

            // Only the file name part of entryPoint is kept, and every subfolder is searched with
            // a case-insensitive match, so Scripts\Main.x matches ...\sub\main.x; with duplicate
            // names, the first file listed wins.
            var mainScript = Path.GetFileName(entryPoint);

            entryFilePath = Directory.GetFiles(projectDirectory, "*.*", SearchOption.AllDirectories)
                .FirstOrDefault(filename => Path.GetFileName(filename).Equals(mainScript, StringComparison.CurrentCultureIgnoreCase));
            if (entryFilePath == null)
            {
                throw new Exception($"Entry file path is not exists: {mainScript}");
            }
        }

        public static string PrepareDirectoryAndExtractFiles(byte[] archiveFile, RobotStartedBy robotStartedBy)
        {
            PrepareStartDirectory(robotStartedBy);
            GetUniqueDirectoryAndFilename(robotStartedBy, out var extractArchivePath, out var extractProjectPath);

            ExtractFiles(extractArchivePath, extractProjectPath, archiveFile, out var projectDirectory);
            return projectDirectory;
        }

        private static void GetUniqueDirectoryAndFilename(RobotStartedBy robotStartedBy, out string fileName, out string directoryName)
        {
            var isRunner = robotStartedBy == RobotStartedBy.Runner;
            do
            {
                // Example: TemporaryName3f2a.zip as the archive and a TemporaryName3f2a folder
                // beside it; new names are drawn until neither exists.
                fileName = Path.Combine(isRunner ? AppDataRunnerPath : AppDataAgentPath, $"{GetTemporaryName()}.{EvvivioProjectExtensions[1]}");
                directoryName = Path.Combine(isRunner ? AppDataRunnerPath : AppDataAgentPath, Path.GetFileNameWithoutExtension(fileName));
            }
            while (File.Exists(fileName) || Directory.Exists(directoryName));
        }

        private static string GetTemporaryName()
        {
            // A GUID starting 3f2a9c... gives TemporaryName3f2a; four hex characters allow 65,536
            // names.
            return Path.GetFileNameWithoutExtension("TemporaryName" + Guid.NewGuid().ToString().Substring(0, 4));
        }

        private static void PrepareStartDirectory(RobotStartedBy robotStartedBy)
        {
            var isRunner = robotStartedBy == RobotStartedBy.Runner;
            if (!Directory.Exists(isRunner ? AppDataRunnerPath : AppDataAgentPath))
            {
                Directory.CreateDirectory(isRunner ? AppDataRunnerPath : AppDataAgentPath);
            }
            ClearDirectory(robotStartedBy);
        }

        private static void ExtractFiles(string archiveFileName, string targetExtractDirectory, byte[] archiveFile, out string projectDirectory)
        {
            // The written archive stays in the temporary root until the next clear.
            File.WriteAllBytes(archiveFileName, archiveFile);
            using (var compressedFile = File.OpenRead(archiveFileName))
            {
                using var archieve = new VALVINOR.IO.Compression.FileArchive(compressedFile);

                archieve.ExtractToDirectory(targetExtractDirectory);
            }

            // The project folder is chosen in this order: the extraction folder itself when it has
            // no subfolders, else the folder of the first project-extension file at any depth,
            // else the first subfolder.
            if (Directory.GetDirectories(targetExtractDirectory).Count() == 0)
            {
                projectDirectory = targetExtractDirectory;
                return;
            }

            var projectFile = Directory.GetFiles(targetExtractDirectory, "*.*", SearchOption.AllDirectories).FirstOrDefault(filename => Path.GetExtension(filename).Equals(EvvivioProjectExtensionWithDot, StringComparison.CurrentCultureIgnoreCase));
            if (projectFile != null)
            {
                projectDirectory = Path.GetDirectoryName(projectFile);
                return;
            }

            projectDirectory = Directory.GetDirectories(targetExtractDirectory).FirstOrDefault();
        }

        private static void ClearDirectory(RobotStartedBy robotStartedBy)
        {
            // Files and subfolders are deleted, with subfolders removed recursively, but the root
            // stays; each failed delete, such as on a file in use, is swallowed so the rest are
            // still removed.
            var di = new DirectoryInfo(robotStartedBy == RobotStartedBy.Runner ? AppDataRunnerPath : AppDataAgentPath);

            foreach (var file in di.GetFiles())
            {
                try
                {
                    file.Delete();
                }
                catch (Exception)
                {
                }
            }

            foreach (var dir in di.GetDirectories())
            {
                try
                {
                    dir.Delete(true);
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
