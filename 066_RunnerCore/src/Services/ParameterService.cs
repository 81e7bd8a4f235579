/*
 * Turns a project's script parameters into editable entries, stores them in a parameters.json file
 * beside the project, and builds the JSON-like argument string passed to the robot.
 * ReadParametrsFromProjectAsync unzips the project if needed, reads it through FileSaver, and
 * turns each declared parameter into a ScriptParameter with UI flags and a validated default.
 * Defaults are C# expressions, checked by running them with the Roslyn scripting API. The save and
 * load methods keep only the default collection of a CollectionParameters document; any non-empty
 * collection name throws. GetParameterStringForRobotAsync loads that default collection and
 * serializes each value in turn.
 */
using VALVINOR.Core;
using VALVINOR.Enums;
using VALVINOR.IO.Compression;
using VALVINOR.Logic;
using VALVINOR.Logic.Savers;
using Microsoft.CodeAnalysis.CSharp.Scripting;
using Microsoft.CodeAnalysis.Scripting;
using Newtonsoft.Json;
using Runner.Core.Localization;
using Runner.Core.Models.Parameters;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Runner.Core.Services
{
    /// <summary>
    /// Holds no state between calls apart from constant settings, so one instance can serve any
    /// number of projects.
    /// </summary>
    public class ParameterService : IParameterService
    {
        private const string EvvivioProjectExtension = ".pixproj";
        private const string ZippedEvvivioProjectExtension = ".zip";
        private const string ParametersSettingFilename = "parameters.json";
        /// <summary>
        /// Returned by GetDateTimeFromExpressionAsync for an empty expression; it is one day after
        /// DateTime.MinValue, in UTC.
        /// </summary>
        private readonly DateTime _dateTimeMinValue = new(1, 1, 2, 0, 0, 0, DateTimeKind.Utc);
        /// <summary>
        /// Only parameters whose declared type is in this list are shown to the user; any other
        /// type is read but dropped at the end of the loop.
        /// </summary>
        private readonly List<Type> _aviableTypes = new()
        {
            typeof(string),
            typeof(FilePath),
            typeof(DirectoryPath),
            typeof(int),
            typeof(double),
            typeof(bool),
            typeof(DateTime)
        };

        /// <summary>
        /// Problems with individual parameters are reported through HasError and ErrorMessage
        /// rather than thrown. A failed project read or a path with no directory part still throws
        /// before the guarded section starts.
        /// </summary>
        public async Task<ProjectParameters> ReadParametrsFromProjectAsync(string projectPath)
        {
            var parametersProject = new ProjectParameters
            {
                ScriptParameters = new List<ScriptParameter>(),
            };

            // The comparison is case-sensitive, so a ".ZIP" file is handed to FileSaver as it is.
            var isZipped = Path.GetExtension(projectPath) == ZippedEvvivioProjectExtension;
            // For a zip, the project file is looked for inside a fresh temporary folder, and the
            // relative script paths below resolve against that extracted copy.
            var path = isZipped
                ? UnzipProject(projectPath)
                : projectPath;

            var fileSaver = new FileSaver(path);

            var project = fileSaver.ReadProject(out var exception);
            if (exception != null)
            {
                throw exception;
            }

            var contactFolder = Path.GetDirectoryName(path);

            if (string.IsNullOrEmpty(contactFolder))
            {
                throw new IOException();
            }

            try
            {
                // The file marked as main wins; otherwise the first listed file is used, and a
                // project with no files ends in the outer catch.
                var projectRobotPath = project.Files.Find(x => x.IsMain)?.Path ?? project.Files.FirstOrDefault()?.Path;

                if (string.IsNullOrEmpty(projectRobotPath))
                {
                    throw new IOException();
                }

                var fileRobotPath = Path.Combine(contactFolder, projectRobotPath);
                var parameters = fileSaver.ReadParametersFromFile(fileRobotPath);

                try
                {
                    // An exception from one parameter stops the whole loop in the inner catch, so
                    // parameters added before it stay in the list and later ones are lost.
                    foreach (var param in parameters)
                    {
                        var newParameter = new ScriptParameter
                        {
                            Name = param.Name,
                            Parameter = param,
                            ScriptFilePath = projectRobotPath,
                            Flags = ScriptParameterType.None,
                        };

                        newParameter.Value = param.DefaultValueExpression;
                        // This overwrites the None set in the initializer, so the runner type
                        // becomes the base flag and the calls below only OR extra flags onto it.
                        newParameter.Flags = param.RunnerType;

                        // Storage values get no dialog or switch flags even when their type is
                        // bool or a path.
                        if (param.RunnerType != ScriptParameterType.StorageValue)
                        {
                            InitializeParameter(param, newParameter);
                        }

                        await InitializeValueParamsAsync(parametersProject, param, newParameter);

                        if (param.Type == typeof(FilePath) || param.Type == typeof(DirectoryPath) || param.Type == typeof(string))
                        {
                            try
                            {
                                // The result is thrown away; the call only proves that the default
                                // expression runs and yields a string. A failure marks the project
                                // as invalid but still keeps the parameter.
                                await GetStringFromExpressionAsync(param.DefaultValueExpression);
                            }
                            catch
                            {
                                parametersProject.HasError = true;
                                parametersProject.ErrorMessage = Resources.ParameterWindow_InvalidParameterMessage;
                            }
                        }

                        // Read-only values are never offered for editing, whatever their type.
                        if (_aviableTypes.Contains(newParameter.Parameter.Type) && newParameter.Parameter.RunnerType != ScriptParameterType.ReadOnlyValue)
                        {
                            parametersProject.ScriptParameters.Add(newParameter);
                        }
                    }
                }
                catch
                {
                    parametersProject.HasError = true;
                    parametersProject.ErrorMessage = Resources.ParameterWindow_InvalidParameterMessage;
                }
            }
            catch
            {
                parametersProject.HasError = true;
                parametersProject.ErrorMessage = Resources.ParameterWindow_InvalidParameterMessage;
            }

            return parametersProject;
        }

        /// <summary>
        /// For DateTime, the evaluated default is split into a date part and a time part for the
        /// editor. For int and double it only checks that a non-empty default parses; the parameter
        /// is kept either way.
        /// </summary>
        private async Task InitializeValueParamsAsync(ProjectParameters projectParameters, Parameter param, ScriptParameter newParameter)
        {
            if (param.Type == typeof(DateTime))
            {
                try
                {
                    newParameter.Flags |= ScriptParameterType.TimeSpan;
                    // This writes the evaluated DateTime onto the shared Parameter object, not
                    // only onto the ScriptParameter.
                    newParameter.Parameter.Value = await GetDateTimeFromExpressionAsync(newParameter.Parameter.DefaultValueExpression);

                    var tmpDateTime = newParameter.Parameter.Value;
                    if (tmpDateTime is DateTime dTime)
                    {
                        // Keeps only the date in round-trip format, with midnight as its time,
                        // while SubValue keeps the time of day such as "14:30:00";
                        // GetSignValueAsync adds the two back together.
                        newParameter.Value = dTime.Date.ToString("o");
                        newParameter.SubValue = dTime.TimeOfDay.ToString();
                    }
                }
                catch
                {
                    projectParameters.HasError = true;
                    projectParameters.ErrorMessage = Resources.ParameterWindow_InvalidParameterMessage;
                }
            }

            var defaultValue = newParameter.Parameter.DefaultValueExpression;
            // int.TryParse uses the current culture here, unlike the fixed format used for doubles
            // below.
            if (param.Type == typeof(int) && !string.IsNullOrEmpty(defaultValue) && !int.TryParse(defaultValue, out var _))
            {
                projectParameters.HasError = true;
                projectParameters.ErrorMessage = Resources.ParameterWindow_InvalidParameterMessage;
            }

            if (param.Type == typeof(double) && !string.IsNullOrEmpty(defaultValue))
            {
                // A fixed format makes the check independent of the machine's culture: "3.5"
                // parses on any system.
                var format = new NumberFormatInfo
                {
                    NumberDecimalSeparator = ".",
                    NumberGroupSeparator = string.Empty
                };

                if (!double.TryParse(defaultValue, format, out var _))
                {
                    projectParameters.HasError = true;
                    projectParameters.ErrorMessage = Resources.ParameterWindow_InvalidParameterMessage;
                }
            }
        }

        /// <summary>
        /// Returns an empty string when the folder is empty or has no saved parameters file.
        /// Otherwise, for an int parameter a set to 5 and an empty string parameter b, the result
        /// is {"a":5, "b":""}.
        /// </summary>
        public async Task<string> GetParameterStringForRobotAsync(string contactFolderPath)
        {
            if (string.IsNullOrEmpty(contactFolderPath))
            {
                return string.Empty;
            }

            var parametersProject = LoadParameters(contactFolderPath);
            if (parametersProject == null || parametersProject.ScriptParameters == null)
            {
                return string.Empty;
            }

            var parameters = new List<string>();
            foreach (var item in parametersProject.ScriptParameters)
            {
                // Names are inserted without escaping, and each value comes already quoted or bare
                // from GetParameterValueAsync.
                parameters.Add("\"" + item.Name + "\":" + await GetParameterValueAsync(item));
            }

            var command = string.Join(", ", parameters);

            return "{" + command + "}";
        }

        /// <summary>
        /// Changes the given object in place; names and values already set are kept, and only nulls
        /// are filled from the underlying Parameter.
        /// </summary>
        public ProjectParameters InitDefaultValues(ProjectParameters parametersProject)
        {
            foreach (var item in parametersProject.ScriptParameters)
            {
                item.Name ??= item.Parameter.Name;
                item.Value ??= item.Parameter.DefaultValueExpression?.ToString();
            }

            return parametersProject;
        }

        /// <summary>
        /// Returns null when the file does not exist, which callers such as ProjectHasParameter and
        /// GetParameterStringForRobotAsync treat as "no parameters".
        /// </summary>
        public ProjectParameters LoadParameters(string contactFolderPath, string collectionName = null)
        {
            var projectParametersFile = Path.Combine(contactFolderPath, ParametersSettingFilename);

            if (File.Exists(projectParametersFile))
            {
                var source = File.ReadAllText(projectParametersFile);
                return GetParametersFromCollection(source, collectionName);
            }

            return null;
        }

        /// <summary>
        /// Unlike LoadParameters there is no existence check, so a missing file surfaces as the
        /// exception from File.ReadAllTextAsync; only an empty folder path returns null.
        /// </summary>
        public async Task<ProjectParameters> LoadParametersAsync(string contactFolderPath, string collectionName = null)
        {
            if (string.IsNullOrEmpty(contactFolderPath))
            {
                return null;
            }

            var projectParametersFile = Path.Combine(contactFolderPath, ParametersSettingFilename);

            var source = await File.ReadAllTextAsync(projectParametersFile);

            return GetParametersFromCollection(source, collectionName);
        }

        /// <summary>
        /// Rewrites the whole file, keeping any other content of the existing CollectionParameters
        /// and replacing only the default collection.
        /// </summary>
        public void SaveParameters(string contactFolderPath, ProjectParameters projectParameters, string collectionName = null)
        {
            var stringSource = GetStringSource(contactFolderPath, projectParameters, collectionName);

            var projectParametersFile = Path.Combine(contactFolderPath, ParametersSettingFilename);
            File.WriteAllText(projectParametersFile, stringSource);
        }

        public async Task SaveParametersAsync(string contactFolderPath, ProjectParameters projectParameters, string collectionName = null)
        {
            var stringSource = GetStringSource(contactFolderPath, projectParameters, collectionName);
            var projectParametersFile = Path.Combine(contactFolderPath, ParametersSettingFilename);

            await File.WriteAllTextAsync(projectParametersFile, stringSource);
        }

        /// <summary>
        /// False when the file is missing, cannot be read into a default collection, or holds an
        /// empty parameter list.
        /// </summary>
        public bool ProjectHasParameter(string contactFolderPath)
        {
            var isParameterFile = File.Exists(Path.Combine(contactFolderPath, ParametersSettingFilename));
            if (!isParameterFile)
            {
                return false;
            }

            var anyParameters = LoadParameters(contactFolderPath)?.ScriptParameters?.Any();

            return anyParameters.GetValueOrDefault();
        }

        /// <summary>
        /// The expression runs as a C# script with System imported, so text like "DateTime.Today"
        /// works. Compile errors throw from RunAsync, and any result that is not a DateTime becomes
        /// an ArgumentException.
        /// </summary>
        public async Task<DateTime> GetDateTimeFromExpressionAsync(string expression)
        {
            if (string.IsNullOrEmpty(expression))
            {
                return _dateTimeMinValue;
            }

            var scriptOptions = ScriptOptions.Default.WithImports("System");
            var state = await CSharpScript.RunAsync(expression, scriptOptions);
            if (state.Exception == null)
            {
                var tmpDateTime = state.ReturnValue;
                if (tmpDateTime is DateTime dateTime)
                {
                    return dateTime;
                }
            }

            throw new ArgumentException("Invalid expression");
        }

        /// <summary>
        /// Used both to validate string defaults and to get their value; an empty expression yields
        /// an empty string without running a script.
        /// </summary>
        public async Task<string> GetStringFromExpressionAsync(string expression)
        {
            if (string.IsNullOrEmpty(expression))
            {
                return string.Empty;
            }

            var scriptOptions = ScriptOptions.Default.WithImports("System");
            var state = await CSharpScript.RunAsync(expression, scriptOptions);
            if (state.Exception == null)
            {
                var result = state.ReturnValue;
                if (result is string stringValue)
                {
                    return stringValue;
                }
            }

            throw new ArgumentException("Invalid expression");
        }

        /// <summary>
        /// Also imports System.Collections.Generic so list expressions compile; an empty expression
        /// gives an empty list. Any IEnumerable result is accepted, including a string.
        /// </summary>
        public static async Task<IEnumerable> GetEnumerableFromExpressionAsync(string expression)
        {
            if (string.IsNullOrEmpty(expression))
            {
                return new List<string>();
            }

            var scriptOptions = ScriptOptions.Default.WithImports("System").WithImports("System.Collections.Generic");
            var state = await CSharpScript.RunAsync(expression, scriptOptions);
            if (state.Exception == null)
            {
                var result = state.ReturnValue;
                if (result is IEnumerable stringValue)
                {
                    return stringValue;
                }
            }

            throw new ArgumentException("Invalid expression");
        }

        /// <summary>
        /// Adds the editor control flag for bool and path types; other types keep their existing
        /// flags unchanged.
        /// </summary>
        private static void InitializeParameter(Parameter param, ScriptParameter newParameter)
        {
            if (param.Type == typeof(bool))
            {
                newParameter.Flags |= ScriptParameterType.Switch;
            }

            if (param.Type == typeof(FilePath))
            {
                newParameter.Flags |= ScriptParameterType.OpenFileDialog;
            }

            if (param.Type == typeof(DirectoryPath))
            {
                newParameter.Flags |= ScriptParameterType.OpenFolderDialog;
            }
        }

        /// <summary>
        /// A missing file starts a new CollectionParameters whose default collection is the given
        /// parameters; an existing file is read first so its other content survives the save.
        /// </summary>
        private static string GetStringSource(string contactFolderPath, ProjectParameters projectParameters, string collectionName)
        {
            if (!string.IsNullOrEmpty(collectionName))
            {
                throw new NotImplementedException("Possible implementation in future.");
            }

            var sourceCollection = GetSourceCollection(contactFolderPath);

            if (sourceCollection == null)
            {
                sourceCollection = new CollectionParameters();
                sourceCollection.AddDefaultCollection(projectParameters);
            }
            else
            {
                sourceCollection.UpdateDefaultCollection(projectParameters);
            }

            return JsonConvert.SerializeObject(sourceCollection);
        }

        private static CollectionParameters GetSourceCollection(string contactFolderPath)
        {
            var projectParametersFile = Path.Combine(contactFolderPath, ParametersSettingFilename);

            if (!File.Exists(projectParametersFile))
            {
                return null;
            }

            var source = File.ReadAllText(projectParametersFile);

            // The null-forgiving operator only silences the compiler; a file holding "null" still
            // produces null here.
            return JsonConvert.DeserializeObject<CollectionParameters>(source)!;
        }

        /// <summary>
        /// Returns the default collection after normalizing each parameter that has a default
        /// expression, or null when the JSON holds no default collection.
        /// </summary>
        private static ProjectParameters GetParametersFromCollection(string source, string collectionName)
        {
            if (!string.IsNullOrEmpty(collectionName))
            {
                throw new NotImplementedException("Possible implementation in future.");
            }

            var collection = JsonConvert.DeserializeObject<CollectionParameters>(source);

            if (string.IsNullOrEmpty(collectionName))
            {
                var result = collection?.DefaultParametersCollection;
                var scriptParameters = result?.ScriptParameters ?? new List<ScriptParameter>();

                foreach (var item in scriptParameters)
                {
                    // The non-empty check guards the first-character access in
                    // FormattingStringsAndPaths.
                    if (!string.IsNullOrEmpty(item.Parameter?.DefaultValueExpression))
                    {
                        FormattingStringsAndPaths(item);
                    }
                }

                return result;
            }

            return collection?.Collections.Find(x => x.NameSet == collectionName);
        }

        /// <summary>
        /// Normalizes saved text for display. A verbatim default such as @"C:\a" loses its leading
        /// @, and path defaults get forward slashes. A string value like @"abc" has its inner text,
        /// abc, copied into ValueJson.
        /// </summary>
        private static void FormattingStringsAndPaths(ScriptParameter item)
        {
            if (item.Parameter.Type == typeof(string) || item.Parameter.Type == typeof(FilePath) || item.Parameter.Type == typeof(DirectoryPath))
            {
                if (item.Parameter.DefaultValueExpression[0] == '@')
                {
                    item.Parameter.DefaultValueExpression = item.Parameter.DefaultValueExpression.Substring(1, item.Parameter.DefaultValueExpression.Length - 1);
                }
            }

            if (!string.IsNullOrEmpty(item.Value) && item.Parameter.Type == typeof(string) && item.Value.StartsWith("@\""))
            {
                // For a value of @"abc" (length 6), Substring(2, 3) drops the @" prefix and the
                // closing quote, leaving abc.
                item.ValueJson = item.Value.Substring(2, item.Value.Length - 1 - 2);
            }

            if (item.Parameter.Type == typeof(FilePath) || item.Parameter.Type == typeof(DirectoryPath))
            {
                item.Parameter.DefaultValueExpression = item.Parameter.DefaultValueExpression.Replace("\\", "/");
            }
        }

        /// <summary>
        /// Gives typed placeholders for empty values: "" for text and paths, "False" in quotes for
        /// bool, and 0 for other value types. Lists, dictionaries and object give null, and any
        /// other type falls through to GetSignValueAsync.
        /// </summary>
        private static async Task<string> GetParameterValueAsync(ScriptParameter value)
        {
            if (value == null)
            {
                return "null";
            }

            if (string.IsNullOrEmpty(value.Value))
            {
                if (value.Parameter.Type == typeof(string) || value.Parameter.Type == typeof(FilePath) || value.Parameter.Type == typeof(DirectoryPath))
                {
                    return "\"\"";
                }

                if (value.Parameter.Type == typeof(bool))
                {
                    return "\"" + false + "\"";
                }

                if (value.Parameter.Type.IsValueType)
                {
                    // default(byte) is 0, so every empty value-type parameter, including a
                    // DateTime, is sent as the bare number 0.
                    return "" + default(byte);
                }

                if (value.Parameter.Type == typeof(object) ||
                    value.Parameter.Type == typeof(List<string>) ||
                    value.Parameter.Type == typeof(List<object>) ||
                    value.Parameter.Type == typeof(Dictionary<string, object>))
                {
                    return "null";
                }
            }

            return await GetSignValueAsync(value);
        }

        /// <summary>
        /// Changes value.Value in place while converting it, so the ScriptParameter holds the robot
        /// form afterwards.
        /// </summary>
        private static async Task<string> GetSignValueAsync(ScriptParameter value)
        {
            if (value.Value == null)
            {
                return "null";
            }

            if (value.Parameter.Type == typeof(FilePath) || value.Parameter.Type == typeof(DirectoryPath))
            {
                var path = value.Value;
                path = path.TrimStart('@');
                path = path.Replace(@"\", "/");
                // For @"C:\a" the @ is trimmed and slashes are flipped to give "C:/a". A value
                // that already starts with a quote is kept, and anything else is JSON-quoted.
                value.Value = path.StartsWith('"') ? path : JsonConvert.SerializeObject(path);
            }

            if (value.Parameter.Type == typeof(string))
            {
                var valueTmp = value.Value;
                try
                {
                    // A value that is already valid JSON string text, such as "\"x\"", is sent
                    // unchanged. Anything else fails to parse and has its backslashes doubled, so
                    // a Windows path keeps its separators inside the JSON.
                    var jsonString = JsonConvert.DeserializeObject<string>(valueTmp)!;
                    if (jsonString != null)
                    {
                        value.Value = valueTmp;
                    }
                }
                catch (JsonReaderException)
                {
                    valueTmp = valueTmp.Replace(@"\", @"\\");
                }

                value.Value = valueTmp;
            }

            if (value.Parameter.Type == typeof(DateTime))
            {
                if (value != null && value.Value != null && value != null && value.SubValue != null)
                {
                    // Value holds the date in round-trip form and SubValue the time of day; adding
                    // the time to the date rebuilds the full moment, written in quotes in
                    // round-trip format.
                    var dtTime = DateTimeOffset.Parse(value.Value, System.Globalization.CultureInfo.InvariantCulture);
                    var tsTime = TimeSpan.Parse(value.SubValue, System.Globalization.CultureInfo.InvariantCulture);

                    value.Value = $"\"{dtTime.DateTime.Add(tsTime):o}\"";
                }
                else
                {
                    value.Value = $"\"{DateTime.MinValue:o}\"";
                }

                value.Parameter.Type = typeof(DateTime);
            }

            // Generic types such as List<string> have their value run as a C# expression, and the
            // resulting sequence is serialized as a JSON array, for example ["a","b"].
            if (value.Parameter.Type.IsGenericType)
            {
                return JsonConvert.SerializeObject(await GetEnumerableFromExpressionAsync(value.Value));
            }

            return value.Value ?? string.Empty;
        }

        /// <summary>
        /// Reads the whole archive into memory, extracts it into a new randomly named folder under
        /// the temp path, and returns the project file found there.
        /// </summary>
        private static string UnzipProject(string zipPath)
        {
            var path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            using (var zipStream = new MemoryStream(File.ReadAllBytes(zipPath)))
            using (var zip = new FileArchive(zipStream, false))
            {
                zip.ExtractToDirectory(path, false);
                return GetProjectFilePath(path);
            }
        }

        private static string GetProjectFilePath(string projectPath)
        {
            // Searches every subfolder and returns the first match in the order GetFiles gives; an
            // empty string means the archive held no project file.
            var projects = Directory.GetFiles(projectPath, "*.*", SearchOption.AllDirectories);

            foreach (var path in projects)
            {
                if (Path.GetExtension(path) == EvvivioProjectExtension)
                {
                    return path;
                }
            }

            return string.Empty;
        }
    }
}
