/*
 * Loads and saves the platform's XML files (scripts, projects and parameters) at FilePath through
 * DataContractSerializer, using the types from ActivityManager.SerializableTypes. Read,
 * ReadProject, TryRead and ReadParametrs read through ReadFile, and Save writes; both ReadFile and
 * Save take one static reader-writer lock, so every instance in the process shares it. Most
 * failures come back through an out Exception rather than being thrown. When a script does not
 * deserialize whole, TryRead falls back to ParceScript, which tests each step alone inside a copy
 * of the script and rewrites the ones that fail as UnresolvedStep, so the rest still loads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using VALVINOR.Core;
using VALVINOR.Loggers;
using VALVINOR.Properties;
using NLog;

namespace VALVINOR.Logic.Savers
{
    public class FileSaver : PropertyChangedCatcher, ISaver
    {
        #region prefixes

        /// <summary>
        /// Prepended to the file name to form the temporary file's name, so "dir\script.xml" pairs
        /// with "dir\~$script.xml".
        /// </summary>
        private const string _tempFilesPrefix = "~$";

        #endregion

        #region attributes

        /// <summary>
        /// The entry assembly's version, stamped on every object that Save writes.
        /// </summary>
        private static readonly Version _currentVersion = Assembly.GetEntryAssembly().GetName().Version;

        /// <summary>
        /// Static, so one lock orders reads and writes across every FileSaver in the process, not
        /// per path.
        /// </summary>
        private static readonly ReaderWriterLockSlim _lock = new ReaderWriterLockSlim();

        private readonly IFileSystem _fileSystem;
        private readonly EngineLogger _logger;

        private string filePath;

        private static readonly Regex ErrorLine = new Regex(@"(?<= line)\s+\d+", RegexOptions.Compiled);
        private static readonly Regex ErrorPosition = new Regex(@"(?<= position)\s+\d+", RegexOptions.Compiled);
        private static readonly Regex ErrorDllAndName = new Regex(@"\/.*?:.*?'", RegexOptions.Compiled);

        #endregion

        #region constructors

        public FileSaver(string path) : this(new FileSystem(), path)
        {
        }

        public FileSaver(IFileSystem fileSystem, string path)
        {
            if (fileSystem == null)
            {
                throw new ArgumentNullException("fileSystem");
            }

            _fileSystem = fileSystem;
            FilePath = path;
            _logger = new EngineLogger(LogManager.GetLogger("RobotLogger"));
        }

        #endregion

        #region properties

        public string FilePath
        {
            get { return filePath; }
            set
            {
                if (string.Equals(filePath, value))
                {
                    return;
                }

                filePath = value;
                RaisePropertyChanged("FilePath");
            }
        }

        #endregion

        #region methods

        public static string GetFileName(string filePath)
        {
            return Path.GetFileName(filePath);
        }

        public static string GetTempFilePath(string filePath)
        {
            // Swaps the file name for the prefixed name inside the full path, e.g. "C:\s\a.xml"
            // becomes "C:\s\~$a.xml".
            return filePath.Replace(GetFileName(filePath), _tempFilesPrefix + GetFileName(filePath));
        }

        public static bool TempFileExists(string filePath)
        {
            using (_lock.GetReadLock())
            {
                return File.Exists(GetTempFilePath(filePath));
            }
        }

        public static void DeleteTempFile(string filePath)
        {
            var tempFilePath = GetTempFilePath(filePath);

            // The upgradeable lock keeps the existence check and the delete together: only one
            // upgradeable holder runs at a time, and plain readers are shut out only once the
            // write lock is taken.
            using (_lock.GetUpgradeableReadLock())
            {
                if (File.Exists(tempFilePath))
                {
                    using (_lock.GetWriteLock())
                    {
                        File.Delete(tempFilePath);
                    }
                }
            }
        }

        public static bool IsReadable(string filePath)
        {
            Stream stream = null;
            try
            {
                // Any failure to open, such as a missing file or an access or sharing error, is
                // reported as false rather than thrown; the stream is closed at once either way.
                stream = File.OpenRead(filePath);
                return stream.CanRead;
            }
            catch
            {
                return false;
            }
            finally
            {
                stream?.Dispose();
            }
        }

        public static bool IsWritable(string filePath)
        {
            Stream stream = null;
            try
            {
                stream = File.OpenWrite(filePath);
                return stream.CanWrite;
            }
            catch
            {
                return false;
            }
            finally
            {
                stream?.Dispose();
            }
        }

        [Obsolete]
        public T Read<T>(out Exception exception) where T : class
        {
            try
            {
                exception = null;

                var serializer = new DataContractSerializer(typeof(T), ActivityManager.SerializableTypes);
                // ReadFile sets exception itself; a non-null value means the returned text is
                // empty and must not be parsed.
                var str = ReadFile(out exception);

                if (exception != null)
                {
                    return null;
                }

                return Deserialize<T>(serializer, str);
            }
            catch (Exception ex)
            {
                exception = ex;
                return null;
            }
        }

        public List<Parameter> ReadParametersFromFile(string path)
        {
            var parameters = new List<Parameter>();

            // Reads the path argument rather than FilePath.
            if (File.Exists(path))
            {
                try
                {
                    var document = XDocument.Parse(File.ReadAllText(path));
                    var serializerPar = new DataContractSerializer(typeof(Parameter), ActivityManager.SerializableTypes);
                    // Takes every element named Parameter at any depth, whatever its namespace,
                    // and deserializes each one on its own with the same serializer.
                    var xElements = document.Descendants()
                        .OfType<XElement>()
                        .Where(el => el.Name.LocalName == "Parameter");
                    foreach (var xElement in xElements)
                    {
                        parameters.Add(Deserialize<Parameter>(serializerPar, xElement.ToString()));
                    }
                }
                catch (Exception ex)
                {
                    // Parameters read before the failure stay in the returned list.
                    _logger.Error("Error read script.", ex);
                }
            }
            return parameters;
        }

        public Script ReadScript(out Exception exception)
        {
            if (TryRead(out var script, out exception))
            {
                return script;
            }

            return null;
        }

        public RobotizationProject ReadProject(out Exception exception)
        {
            var serializer = new DataContractSerializer(typeof(RobotizationProject), ActivityManager.SerializableTypes);

            try
            {
                var str = ReadFile(out exception);

                if (exception != null)
                {
                    return null;
                }

                var project = Deserialize<RobotizationProject>(serializer, str);
                // The loaded project takes this saver's path. A root that is not a
                // RobotizationProject deserializes to null, and the resulting exception is
                // returned through exception.
                project.FilePath = FilePath;
                return project;
            }
            catch (Exception ex)
            {
                exception = ex;

                return null;
            }
        }

        public void Save<T>(T objectToSave) where T : IRobotizationFile
        {
            // Stamps the caller's object before serializing, so the version is both written to the
            // file and left on the object.
            objectToSave.PlatformVersion = _currentVersion;
            var serializer = new DataContractSerializer(typeof(T), ActivityManager.SerializableTypes);

            // CloseOutput false keeps the MemoryStream open when the XmlWriter is disposed;
            // disposing the writer flushes the XML into it.
            var settings = new XmlWriterSettings {CloseOutput = false, Indent = true};
            // Serializing into memory first keeps serialization outside the lock, and a serializer
            // failure leaves the target file unchanged.
            var stream = new MemoryStream();

            using (var xmlWriter = XmlWriter.Create(stream, settings))
            {
                serializer.WriteObject(xmlWriter, objectToSave);
            }

            // Rewinds before copying; otherwise CopyTo would start at the end and write an empty
            // file.
            stream.Position = 0;

            using (_lock.GetWriteLock())
            {
                var directory = _fileSystem.Path.GetDirectoryName(FilePath);
                // A bare file name yields an empty directory, and then no directory is created.
                if (directory != null && directory.Length > 0)
                {
                    _fileSystem.Directory.CreateDirectory(directory);
                }

                // File.Create truncates an existing file, so the new content fully replaces the
                // old.
                using (var fileStream = _fileSystem.File.Create(FilePath))
                {
                    stream.CopyTo(fileStream);
                }
            }

            // Raised after the lock is released, and only when the write succeeded.
            OnSaveComplited?.Invoke();
        }

        public bool TryRead(out Script result, out Exception exception)
        {
            result = null;
            exception = null;

            var serializer = new DataContractSerializer(typeof(Script), ActivityManager.SerializableTypes);

            var str = ReadFile(out exception);

            if (exception != null)
            {
                return false;
            }

            // Text-level fixes run before parsing. An old activity type name is rewritten, and the
            // nil marker on PropertyValues is dropped, so "<PropertyValues i:nil=\"true\" />"
            // becomes "<PropertyValues />" and reads as an empty element rather than a nil one.
            str = str.Replace("Activities.Office.Excel.SetBoarder", "Activities.Office.Excel.SetBorder");
            str = str.Replace("<PropertyValues i:nil=\"true\"", "<PropertyValues");

            try
            {
                result = Deserialize<Script>(serializer, str);
            }
            catch
            {
                // Fallback: ParceScript marks each step that cannot be read as UnresolvedStep, and
                // the repaired text is deserialized again.
                try
                {
                    result = Deserialize<Script>(serializer, ParceScript(serializer, str));
                }
                catch (SerializationException ex)
                {
                    // Line, position, assembly and activity name are taken from the serializer's
                    // message and put into a localized message.
                    GetExceptionInfo(ex, out var line, out var position, out var nameActivity, out var dll);
                    exception = new SerializationException(string.Format(LocalizedStrings.FileSaver_SerializationException, line, position, dll, nameActivity));
                    return false;
                }
                catch (Exception ex)
                {
                    exception = ex;
                    return false;
                }
            }

            // Reached only after a successful read; the script records the path it was loaded
            // from.
            result.Path = FilePath;

            return true;
        }

        public delegate void OnSaveHandler();

        public event OnSaveHandler OnSaveComplited;

        /// <summary>
        /// Works like ReadParametersFromFile but reads FilePath through ReadFile. Only a read
        /// failure goes to exception; parse and deserialization errors propagate to the caller.
        /// </summary>
        public List<Parameter> ReadParametrs(out Exception exception)
        {
            var parameters = new List<Parameter>();
            var content = ReadFile(out exception);
            if (exception != null)
            {
                return parameters;
            }
            var document = XDocument.Parse(content);
            var serializerPar = new DataContractSerializer(typeof(Parameter), ActivityManager.SerializableTypes);
            var xElements = document.Descendants().OfType<XElement>().Where(el => el.Name.LocalName == "Parameter");
            foreach (var xElement in xElements)
            {
                parameters.Add(Deserialize<Parameter>(serializerPar, xElement.ToString()));
            }
            return parameters;
        }

        #region helpers

        private string ReadFile(out Exception exception)
        {
            using (_lock.GetReadLock())
            {
                // A missing file produces a FileNotFoundException whose localized message has its
                // {PathObject} placeholder replaced by the path.
                if (!_fileSystem.File.Exists(FilePath))
                {
                    exception = new FileNotFoundException(LocalizedStrings.ScriptPathError_WrongPath.Replace("{PathObject}", FilePath));
                     // An empty string comes back with every failure, so callers check exception
                     // first.
                     return "";
                }

                try
                {
                    exception = null;
                    return _fileSystem.File.ReadAllText(FilePath);
                }
                catch (Exception ex)
                {
                    exception = ex;
                    return "";
                }
            }
        }

        private static T Deserialize<T>(DataContractSerializer serializer, string str) where T : class
        {
            using (var reader = XmlReader.Create(new StringReader(str)))
            {
                // as T yields null, not an exception, when the root element deserializes to
                // another type.
                return serializer.ReadObject(reader) as T;
            }
        }

        private static string ParceScript(DataContractSerializer serializer, string str)
        {
            // document is the script that gets repaired and returned. copyDocument is a test bench
            // holding the same script with its first Childs element emptied; steps are placed into
            // it one at a time.
            var document = XDocument.Parse(str);
            var copyDocument = new XDocument(document);
            GetFirstDescendantNodeByName(copyDocument, "Childs").RemoveNodes();
            // This is the Logic element's serializer reference id; each tested step's Parent
            // reference is pointed at it so the reference resolves in the bench.
            var logicId = GetFirstDescendantNodeByName(copyDocument, "Logic").Attributes().First(x => x.Name.LocalName.Contains("Id")).Value;

            // Every AbstractStep at any depth is checked, nested ones included.
            foreach (var step in document.Descendants().OfType<XElement>().Where(el => el.Name.LocalName == "AbstractStep"))
            {
                ParseStepsSafe(serializer, copyDocument, step, logicId);
            }

            return document.ToString();
        }

        private static void GetExceptionInfo(SerializationException serializationException, out string line, out string position,
            out string nameActivity, out string dll)
        {
            // Regex.Match never returns null. A failed match has an empty Value, so missing parts
            // come out as empty strings.
            line = ErrorLine.Match(serializationException.Message)?.Value?.Trim() ?? "";
            position = ErrorPosition.Match(serializationException.Message)?.Value?.Trim() ?? "";

            var detailMatches = ErrorDllAndName.Matches(serializationException.Message);
            nameActivity = "";
            dll = "";
            if (detailMatches.Count > 0)
            {
                // Uses the last match: dll is the text between its last '/' and its last ':', and
                // nameActivity is the text after that ':'. For example, "/Lib:Step'" gives dll
                // "Lib".
                var detailMatch = detailMatches.Cast<Match>().Last().Value;

                int pathEndPos = detailMatch.LastIndexOf(':');
                int pathStartPos = detailMatch.LastIndexOf('/');

                if (pathEndPos != -1)
                {
                    nameActivity = detailMatch.Substring(pathEndPos + 1).Trim();
                    if (pathStartPos != -1)
                    {
                        int pathLength = pathEndPos - pathStartPos - 1;
                        if (detailMatch.Length - pathStartPos - 1 >= pathLength)
                        {
                            dll = detailMatch.Substring(pathStartPos + 1, pathLength).Trim();
                        }
                    }
                }
            }
        }

        private static void ParseStepsSafe(DataContractSerializer serializer, XDocument document, XElement step, string logicId)
        {
            // First try: the whole step with its subtree, tested on a copy so the original changes
            // only when it must be marked.
            if (!ParseStepSafe(serializer, document, new XElement(step), logicId))
            {
                var copyStep = new XElement(step);

                // Second try: the step without its child steps, which tells whether the step
                // itself or one of its children fails.
                var stepChildRenList = GetChildrenAbstractStep(copyStep);
                if (stepChildRenList.Any())
                {
                    stepChildRenList.Remove();

                    if (!ParseStepSafe(serializer, document, copyStep, logicId))
                    {
                        // The step itself cannot be read, so it is marked; its children are still
                        // checked one by one below.
                        PrepareStepAsUnresolvedStep(step);
                    }

                    // Children are taken again from the original step, because copyStep's children
                    // were removed; each child is checked the same way, recursively.
                    stepChildRenList = GetChildrenAbstractStep(step);

                    if (stepChildRenList.Any())
                    {
                        foreach (var childStep in stepChildRenList)
                        {
                            ParseStepsSafe(serializer, document, childStep, logicId);
                        }
                    }
                }
                else
                {
                    // A step without child steps that fails is marked unresolved.
                    PrepareStepAsUnresolvedStep(step);
                }
            }
        }

        private static void PrepareStepAsUnresolvedStep(XElement step)
        {
            // Each First throws if the step lacks a type attribute, an _activityFullName element
            // or a PropertyValues element. The attribute is matched by local name, so its
            // namespace prefix is kept.
            step.Attributes().First(x => x.Name.LocalName == "type").Value = "UnresolvedStep";

            step.Nodes().OfType<XElement>().First(x => x.Name.LocalName == "_activityFullName").Value = "";
            step.Nodes().OfType<XElement>().First(x => x.Name.LocalName == "PropertyValues").Value = "";
        }

        private static IEnumerable<XElement> GetChildrenAbstractStep(XElement element)
        {
            // Returns only the direct children of the step's own Childs element. The query is
            // lazy, so it reflects the tree at the moment it is enumerated.
            return element.Nodes().OfType<XElement>().First(x => x.Name.LocalName == "Childs").Nodes().OfType<XElement>()
                .Where(x => x.Name.LocalName == "AbstractStep");
        }

        private static bool ParseStepSafe(DataContractSerializer serializer, XDocument document, XElement step, string logicId)
        {
            // The first Parent element under the step gets its Ref attribute pointed at the
            // bench's Logic id, so the serializer can resolve the reference there.
            step.DescendantNodes().OfType<XElement>().
                First(x => x.Name.LocalName == "Parent").
                Attributes().First(x => x.Name.LocalName.Contains("Ref")).Value = logicId;

            bool parsed = true;

            try
            {
                // The whole bench document is deserialized with just this step under Childs; the
                // result is discarded, and only success or failure counts.
                GetFirstDescendantNodeByName(document, "Childs").Add(step);
                using (var reader = XmlReader.Create(new StringReader(document.ToString())))
                {
                    serializer.ReadObject(reader);
                }
            }
            catch
            {
                parsed = false;
            }

            // Emptied whether or not the read succeeded, so the next test starts from a bench with
            // no steps.
            GetFirstDescendantNodeByName(document, "Childs").RemoveNodes();
            return parsed;
        }

        private static XElement GetFirstDescendantNodeByName(XDocument document, string name)
        {
            // Returns the first match in document order; throws InvalidOperationException if no
            // such element exists.
            return document.DescendantNodes().OfType<XElement>().First(x => x.Name.LocalName == name);
        }
        #endregion
        #endregion
    }
}
