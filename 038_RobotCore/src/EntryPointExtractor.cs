/*
 * Reads a project file as XML and returns the Path of the first file entry marked IsMain. A zipped
 * project is first extracted into a folder named after the archive under the starter's temporary
 * root. The first project-extension file found there is read, and the folder is deleted again
 * afterwards.
 */
namespace Robot.Core
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Xml.Linq;
    using Robot.Core.Impl.SerializationTypes;

    public static class EntryPointExtractor
    {
        public static string ExtractEntryPoint(string pathToFile, bool isZipped, RobotStartedBy robotStartedBy)
        {
            string projFolder = Path.Combine(robotStartedBy == RobotStartedBy.Runner ? DataProvider.AppDataRunnerPath : DataProvider.AppDataAgentPath, Path.GetFileNameWithoutExtension(pathToFile));

            if (!Directory.Exists(projFolder))
            {
                Directory.CreateDirectory(projFolder);
            }

            if (isZipped)
            {
                // Deleting first keeps files from an earlier extraction of the same archive name
                // out of the search below.
                DeleteTemporaryDirectory(projFolder);

                using (var compressedFile = File.OpenRead(pathToFile))
                {
                    using var archieve = new VALVINOR.IO.Compression.FileArchive(compressedFile);
                    archieve.ExtractToDirectory(projFolder, true);
                    // First throws if the archive holds no project-extension file.
                    pathToFile = Directory.EnumerateFiles(projFolder, $"*.{DataProvider.EvvivioProjectExtensions[0]}", SearchOption.AllDirectories).First();
                }
            }

            var result = GetEntryPoint(XDocument.Load(pathToFile));

            if (isZipped)
            {
                DeleteTemporaryDirectory(projFolder);
            }

            return result;
        }

        private static void DeleteTemporaryDirectory(string projFolder)
        {
            if (Directory.Exists(projFolder))
            {
                Directory.Delete(projFolder, true);
            }
        }

        private static string GetEntryPoint(XDocument doc)
        {
            var entryPath = string.Empty;

            try
            {
                // Elements are matched by local name, so any XML namespace is ignored; IsMain goes
                // through Convert.ToBoolean, which accepts "true" or "True". When no entry is
                // marked main, the result is an empty string.
                var filesList = doc.Root.Elements().Where(x => x.Name.LocalName == "Files").FirstOrDefault().Elements();

                foreach (var file in filesList)
                {
                    var isMain = Convert.ToBoolean(file.Elements().Where(x => x.Name.LocalName == "IsMain").FirstOrDefault().Value);

                    if (!isMain)
                    {
                        continue;
                    }

                    entryPath = file.Elements().Where(x => x.Name.LocalName == "Path").FirstOrDefault().Value;
                    break;
                }
            }
            catch
            {
                // Any failure inside, such as a missing Files, IsMain or Path element or an
                // unparsable IsMain, surfaces as a plain Exception with no message.
                throw new Exception();
            }

            return entryPath;
        }
    }
}
