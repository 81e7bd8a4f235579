/*
 * Loads a project from its JSON project file. ParseAsync reads the project metadata and stores the
 * chosen expression language in the shared settings. It then parses the entry-point XAML, collects
 * the .screenshots folder, and walks the project directory to parse every other XAML file and
 * record the rest as resources. The settings are written before any script is parsed because
 * flowchart parsing reads the expression language from them.
 */
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UIPathConverter.UIPathStructure.Enums;
using WWFConverter.UIPathParser.ParsingResult.Impl;

namespace UIPathConverter.UIPathStructure
{
    internal class UIPathProject
    {
        /// <summary>
        /// A missing file throws FileNotFoundException. The keys name, description, schemaVersion
        /// and main must be present, since each is read with ToString and no null check.
        /// </summary>
        internal static async Task<UIPathProject> ParseAsync(string path, ProjectParsingResult parsingResult)
        {
            var logger = parsingResult.Settings.Logger;

            logger?.Info("#Start project parsing: " + path);

            var fi = new FileInfo(path);
            if (!fi.Exists)
            {
                throw new FileNotFoundException("", path);
            }

            var result = new UIPathProject(path);

            using (var stream = new StreamReader(path))
            using (var reader = new JsonTextReader(stream))
            {
                var obj = await JObject.LoadAsync(reader);
                result.Name = obj["name"].ToString();
                result.Description = obj["description"].ToString();
                result.SchemaVersion = obj["schemaVersion"].ToString();
                result.EntryPoint = obj["main"].ToString();
                // Only the exact value CSharp selects C#; a missing key or any other value gives
                // VisualBasic.
                result.ExpressionLanguage = obj["expressionLanguage"]?.ToString() == "CSharp" ? ExpressionLanguage.CSharp : ExpressionLanguage.VisualBasic;
                parsingResult.Settings.ExpressionLanguage = result.ExpressionLanguage;
            }

            var entryPointPath = Path.Combine(fi.Directory.FullName, result.EntryPoint);
            logger?.Info(result);
            // The entry point is parsed outside any try block, so its failure ends project
            // parsing, while failures in other XAML files are only logged.
            var entryPointUiPathFile = await UIPathScript.ParseAsync(entryPointPath, parsingResult);
            result.UIPathScripts.Add(entryPointUiPathFile);

            var screenshotFolderPath = Path.Combine(fi.Directory.FullName, ".screenshots");
            // Only files directly in .screenshots are listed. The directory walk skips
            // dot-prefixed folders, so these files are not also added as resources.
            if (Directory.Exists(screenshotFolderPath))
            {
                foreach (var filePath in Directory.EnumerateFiles(screenshotFolderPath))
                {
                    result.Screenshots.Add(new FileInfo(filePath));
                }
            }

            await result.LoadAllFilesInProjectAsync(fi.Directory, parsingResult);

            logger?.Info("#End project parsing: " + path);

            return result;
        }
        public string FilePath { get; }

        /// <summary>
        /// Excluded from Newtonsoft.Json serialization.
        /// </summary>
        [JsonIgnore]
        public FileInfo FileInfo { get; }

        public string Name { get; private set; }

        public string Description { get; private set; }

        public string SchemaVersion { get; private set; }

        public string EntryPoint { get; private set; }

        /// <summary>
        /// Finds the script whose FilePath equals main joined to the project file's directory, so
        /// "Main.xaml" matches the script parsed from that folder. Returns null when none matches.
        /// </summary>
        internal UIPathScript EntryPointScript { get => UIPathScripts.FirstOrDefault(f => f.FilePath == Path.Combine(FileInfo.Directory.FullName, EntryPoint)); }

        public ExpressionLanguage ExpressionLanguage { get; private set; }

        /// <summary>
        /// Все файлы UIPath
        /// </summary>
        internal List<UIPathScript> UIPathScripts { get; private set; }

        /// <summary>
        /// Все не UIPath файлы.
        /// Файлы не попадающие в другие, по сути это ресурсы последней версии UIPath
        /// </summary>
        public List<FileInfo> Resources { get; private set; }


        public List<FileInfo> Screenshots { get; private set; }

        private UIPathProject(string filePath)
        {
            FilePath = filePath;
            FileInfo = new FileInfo(filePath);
            UIPathScripts = new List<UIPathScript>();
            Resources = new List<FileInfo>();
            Screenshots = new List<FileInfo>();
        }

        /// <summary>
        /// Recurses depth-first. The checks stop the project file, dot-prefixed folders and
        /// already-loaded files such as the entry point from being parsed or listed twice.
        /// Dot-prefixed files, unlike folders, are still read.
        /// </summary>
        private async Task LoadAllFilesInProjectAsync(DirectoryInfo directoryInfo, ProjectParsingResult parsingResult)
        {
            foreach (var item in directoryInfo.GetFileSystemInfos())
            {
                if (item.Attributes.HasFlag(FileAttributes.Directory) && item.Name.StartsWith("."))
                    continue;

                if (item.FullName == FilePath) continue;

                //Если файл уже был загружен то пропускаем его.
                // файлы могут быть перечислены в project.json в разделе "main":"Flowchart.xaml"
                if (UIPathScripts.Any(script => script.FilePath == item.FullName)) continue;
                if (Resources.Any(res => res.FullName == item.FullName)) continue;

                if (item.Attributes.HasFlag(FileAttributes.Directory))
                {
                    await LoadAllFilesInProjectAsync(new DirectoryInfo(item.FullName), parsingResult);
                }
                else if (item.Extension.ToLower() == ".xaml")
                {
                   try
                    {
                        UIPathScripts.Add(await UIPathScript.ParseAsync(item.FullName, parsingResult));
                    }
                    catch(Exception ex)
                    {
                        parsingResult.Settings.Logger?.Error(ex, "Ошибка конвертации скрипта");
                    }
                    
                }
                else
                {
                    Resources.Add(new FileInfo(item.FullName));
                }

                // Writes each visited path to the console with no separator, including each folder
                // after its contents.
                Console.Write(item.FullName);
            }
        }
    }
}
