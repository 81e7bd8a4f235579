/*
 * Stores per-contact chat history as one text file per day in the contact's history folder, each
 * record ending in Separator, and keeps robot launch logs in separate files named by launch id.
 * Writes append under a static semaphore. Reads page backward from the newest file, with the
 * position kept in the contact's HistoryLoadingInfo as a file name and a count of lines already
 * skipped from that file's end. LoadMessageHistoryAsync first asks CalculateLinesCount how many
 * lines hold the next MessagesPortion messages. It then reads those lines across files and parses
 * the chunks on parallel tasks into a shared bag. WriteMessage remembers the last robot logs
 * message, which WriteContent and WriteRobotLogContent then use.
 */
using System.Text.RegularExpressions;
using System.Text;
using Newtonsoft.Json;
using NLog;
using System.IO.Abstractions;
using Runner.Core.Contacts;
using Runner.Core.Models;
using Runner.Core.Models.Messages.Content;
using Runner.Core.Models.Messages.MessagesManagement;
using Runner.Core.Models.Messages;
using Runner.Core.Services;
using Runner.Logging;
using Runner.Core.Contacts.Tasks;
using Runner.Core.RobotLaunch;
using System.Collections.Concurrent;

namespace Runner.Core.History.Files
{
    public class HistoryInFiles : IHistoryService
    {
        private IFileSystem _fileSystem;
        /// <summary>
        /// Set by WriteMessage whenever a RobotLogsMessage is written. WriteRobotLogContent
        /// dereferences it, so a logs message must have been written on this instance first.
        /// </summary>
        private IMessage? _lastReceivedRobotLogsMessage;
        public HistoryInFiles(IFileSystem fileSystem)
        {
            _fileSystem = fileSystem;
        }

        /// <summary>
        /// Uses the real disk through System.IO.Abstractions' FileSystem.
        /// </summary>
        public HistoryInFiles() : this(new FileSystem())
        {
        }

        public Task EditHistoryAsync(IContact contact)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Deletes both the daily chat files (ChatHistory_*.txt) and the launch logs
        /// (*_LaunchHistory_*.txt) on a thread-pool thread.
        /// </summary>
        public async Task RemoveHistoryAsync(string pathToContactHistory)
        {
            await Task.Run(() =>
            {
                DeleteFiles(pathToContactHistory, ChatHistoryPreffix + "*" + ChatHistoryExtension);
                DeleteFiles(pathToContactHistory, "*_" + LaunchHistoryPreffix + "*" + ChatHistoryExtension);
            });
        }

        /// <summary>
        /// A missing folder is a no-op. A file that fails to delete is logged, and the loop goes on
        /// with the rest.
        /// </summary>
        private void DeleteFiles(string pathToContactHistory, string searchPattern)
        {
            if (!Directory.Exists(pathToContactHistory))
            {
                return;
            }

            var files = Directory.GetFiles(pathToContactHistory, searchPattern);

            for (var i = 0; i < files.Length; i++)
            {
                try
                {
                    var fileName = files[i];
                    File.Delete(fileName);
                }
                catch (Exception ex)
                {
                    RunnerLogger.Error("Can't delete log file " + files[i]);
                    RunnerLogger.Error(ex.Message);
                }
            }
        }

        /// <summary>
        /// Number of messages per page. It sets how many lines CalculateLinesCount measures, and a
        /// page shorter than it marks the history as fully loaded.
        /// </summary>
        public int MessagesPortion { get; set; }

        /// <summary>
        /// Takes the oldest dated file and parses only its first line. It returns default(DateTime)
        /// when there are no files or no message is parsed.
        /// </summary>
        public async Task<DateTime> GetFirstMessageDate(IContact contact)
        {
            var filesInHistory = GetFilesToReadHistory(contact.Paths.HistoryFolder);
            if (filesInHistory.Count == 0)
            {
                return default;
            }

            var firstFile = filesInHistory.OrderBy(x => x.Date).First();
            var fileText = ReadPartByFile(firstFile.FileName, 1, 0, true).FirstOrDefault();
            var firstMessage = CollectMessages(fileText).FirstOrDefault();
            if (firstMessage != null)
            {
                return firstMessage.DateTime;
            }
            return default;
        }

        public DateTime GetLastMessageDate(IContact contact)
        {
            List<HistoryFileWithDate> filesInHistory = GetFilesToReadHistory(contact.Paths.HistoryFolder);
            if (filesInHistory.Count == 0)
            {
                return default;
            }

            var lastFile = filesInHistory.OrderByDescending(x => x.Date).First();
            // The newest line with a message id is the first line of the last record, which may
            // span several lines.
            var fileText = ReadPartByFile(lastFile.FileName, int.MaxValue, 0, false).FirstOrDefault(x => TryExtractMessageId(x, out _));
            if (fileText != null) {
                // Parses just that one line as a record.
                var lastMessage = CollectMessages(fileText).FirstOrDefault();
                if (lastMessage != null)
                {
                    return lastMessage.DateTime;
                }
            }
            return default;
        }

        public async Task<List<IMessage>> LoadMessageHistoryAsync(IContact contact)
        {
            List<HistoryFileWithDate> filesInHistory = GetFilesToReadHistory(contact.Paths.HistoryFolder);

            if (filesInHistory.Count == 0)
            {
                return new List<IMessage>();
            }

            // Newest file first, the order CalculateLinesCount expects when it steps to older
            // files with fileIndex++.
            List<HistoryFileWithDate> allHistoryFiles = filesInHistory.OrderByDescending(x => x.Date).ToList();

            // A concurrent bag is used because the conversion tasks add to it in parallel.
            ConcurrentBag<IMessage> messages = new();

            // On the first call, paging starts at the newest file.
            if (string.IsNullOrWhiteSpace(contact.HistoryLoadingInfo.LastHistorySourceName))
            {
                contact.HistoryLoadingInfo.LastHistorySourceName = allHistoryFiles[0].FileName;
            }

            // The stored name must match one of the listed files, otherwise indexing [0] throws.
            var lastHistoryFile = allHistoryFiles.Where(x => x.FileName.Equals(contact.HistoryLoadingInfo.LastHistorySourceName)).ToList()[0];
            int linesToRead = CalculateLinesCount(MessagesPortion, allHistoryFiles, contact.HistoryLoadingInfo);

            var fileText = string.Empty;
            List<Task> tasks = new();
            int currentMessageIndex = 0;

            // Now oldest first, so moving to the next older file is lastHistoryIndex--, and going
            // below zero means the oldest file is exhausted.
            allHistoryFiles.Reverse();

            int lastHistoryIndex = allHistoryFiles.IndexOf(lastHistoryFile);

            while (currentMessageIndex < linesToRead)
            {
                // Saved on the contact so the next call resumes in this file.
                contact.HistoryLoadingInfo.LastHistorySourceName = allHistoryFiles[lastHistoryIndex].FileName;
                // Skips LastItemIndex lines from the file's end and takes up to the lines still
                // owed, newest first.
                var lines = ReadPartByFile(contact.HistoryLoadingInfo.LastHistorySourceName, linesToRead - currentMessageIndex, contact.HistoryLoadingInfo.LastItemIndex);

                // Put back into file order so the records read top to bottom.
                var text = string.Join(Environment.NewLine, lines.Reverse());

                // Empty text means this file has nothing left past the offset. Any carried
                // fragment is converted on its own before moving to the older file at offset 0.
                if (string.IsNullOrEmpty(text))
                {
                    if (!string.IsNullOrEmpty(fileText))
                    {
                        currentMessageIndex++;
                        tasks.Add(CreateTaskConvertTextToMessges(messages, fileText));
                    }
                    lastHistoryIndex--;

                    if (lastHistoryIndex >= 0)
                    {
                        contact.HistoryLoadingInfo.LastItemIndex = 0;
                        continue;
                    }
                    else
                    {
                        contact.HistoryLoadingInfo.LastItemIndex += lines.Length;
                        break;
                    }
                }

                text = fileText + text;
                fileText = string.Empty;
                if (text.EndsWith(Separator))
                {
                    tasks.Add(CreateTaskConvertTextToMessges(messages, text));
                }
                else
                {
                    // Lets one more line be read, because the carried fragment is not yet a
                    // complete message.
                    currentMessageIndex--;
                    // The chunk is split at its last Separator. The part before it is converted
                    // now, and the rest, starting with the Separator, is carried in fileText and
                    // put in front of the next chunk's text.
                    fileText = RemoveTextBeforeSeparator(text);
                    text = GetTextWithoutSeparator(text);
                    tasks.Add(CreateTaskConvertTextToMessges(messages, text));
                }

                // linesToRead counts lines, and a record may span several, so the lines read are
                // counted. Each read then ends where CalculateLinesCount ended, at a record's first line.
                currentMessageIndex += lines.Length;
                contact.HistoryLoadingInfo.LastItemIndex += lines.Length;
            }

            // All conversions must finish before the bag is read.
            Task.WaitAll(tasks.ToArray());

            // The bag's order depends on task timing, so the result is sorted by message DateTime
            // to make it chronological.
            var result = messages.Reverse().OrderBy(x => x.DateTime).ToList();
            // For example, with MessagesPortion 50 and 20 messages returned, AllLoaded is set so
            // callers stop paging.
            if (result.Count < MessagesPortion)
            {
                contact.HistoryLoadingInfo.AllLoaded = true;
            }
            return result;
        }

        /// <summary>
        /// A missing folder yields an empty list, which callers treat as no history.
        /// </summary>
        private List<HistoryFileWithDate> GetFilesToReadHistory(string path)
        {
            List<HistoryFileWithDate> allFiles = new ();

            if (!_fileSystem.Directory.Exists(path))
            {
                return allFiles;
            }

            // The ChatHistory_ prefix excludes launch logs, whose names start with the launch id.
            var files = _fileSystem.Directory.GetFiles(path, ChatHistoryPreffix + "*" + ChatHistoryExtension);

            foreach (var file in files) {
                DateTime date;
                // Files whose name between the prefix and the extension does not parse as a date
                // are ignored. Writers name the files dd.MM.yyyy, whatever the culture.
                if (DateTime.TryParseExact(_fileSystem.Path.GetFileName(file).Replace(ChatHistoryPreffix, "").Replace(ChatHistoryExtension, ""), "dd.MM.yyyy", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out date)) {
                    allFiles.Add(new HistoryFileWithDate() { FileName = file, Date = date });
                }
            }

            return allFiles;
        }

        /// <summary>
        /// Returns the text from the last Separator to the end, Separator included, so "a'☺b" gives
        /// "'☺b". The text must contain Separator, or Substring(-1) throws.
        /// </summary>
        private static string RemoveTextBeforeSeparator(string historyItemTextWithSeparator)
        {
            return historyItemTextWithSeparator.Substring(historyItemTextWithSeparator.LastIndexOf(Separator));
        }
        /// <summary>
        /// Returns the text before the last Separator, so "a'☺b" gives "a". It throws if no
        /// Separator is present.
        /// </summary>
        private static string GetTextWithoutSeparator(string historyItemTextWithSeparator)
        {
            return historyItemTextWithSeparator.Remove(historyItemTextWithSeparator.LastIndexOf(Separator));
        }

        /// <summary>
        /// Runs the parse on the default task scheduler. A parse exception surfaces from
        /// Task.WaitAll as an AggregateException.
        /// </summary>
        private Task CreateTaskConvertTextToMessges(ConcurrentBag<IMessage> messages, string text)
        {
            return Task.Factory.StartNew(() =>
            {
                var convertedMessages = CollectMessages(text);
                foreach (var convertMessage in convertedMessages)
                {
                    messages.Add(convertMessage);
                }
            });
        }

        /// <summary>
        /// Splitting drops empty entries and trims each one, which removes the line breaks between
        /// records. For example, "r1'☺\r\nr2'☺" gives the records r1 and r2.
        /// </summary>
        private List<IMessage> CollectMessages(string fileText)
        {
            var strMessages = fileText.Split(Separator, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
            var historyItems = new List<HistoryItem>();

            foreach (string message in strMessages)
            {
                historyItems.Add(HistoryItemsConverter.ConvertStringToHistoryItem(message));
            }
            return HistoryItemsConverter.ConvertHistoryItemsToMessages(historyItems);
        }

        /// <summary>
        /// With directOrder, lines are counted from the file's start. Otherwise startMessage newest
        /// lines are skipped and the result is newest first, so for lines L1..L5 with start 1 and
        /// count 2 it returns L4 then L3.
        /// </summary>
        private string[] ReadPartByFile(string path, int countMessageToRead, int startMessage, bool directOrder = false)
        {
            HistoryLocker.Wait();
            IEnumerable<string> messages;
            if (directOrder)
            {
                messages = _fileSystem.File.ReadLines(path)
               .Skip(startMessage)
               .Take(countMessageToRead);
            }
            else
            {
                messages = _fileSystem.File.ReadLines(path)
               .Reverse()
               .Skip(startMessage)
               .Take(countMessageToRead);
            }
            HistoryLocker.Release();
            return messages.ToArray();
        }

        /// <summary>
        /// Returns the single line linesToSkip from the end, where 0 is the last line. First()
        /// throws once the skip passes the file's start, and CalculateLinesCount relies on that to
        /// move to the next file.
        /// </summary>
        private string ReadFileString(string path, int linesToSkip)
        {
            HistoryLocker.Wait();
            var messages = _fileSystem.File.ReadLines(path)
               .Reverse()
               .Skip(linesToSkip)
               .Take(1);
            HistoryLocker.Release();
            return messages.First();
        }

        /// <summary>
        /// A record's first line has a hyphenated GUID (format D) as its third space-separated
        /// word. Continuation lines fail this test, and any exception, such as on a null line, also
        /// gives false.
        /// </summary>
        private bool TryExtractMessageId(string line, out Guid messageId)
        {
            try
            {
                var splitted = line.Split(' ');
                if (splitted.Length < 3)
                {
                    messageId = Guid.Empty;
                    return false;
                }
                return Guid.TryParseExact(splitted[2], "D", out messageId);
            }
            catch
            {
                messageId = Guid.Empty;
                return false;
            }
        }

        /// <summary>
        /// Walks backward one line at a time from the stored file and offset, counting lines until
        /// messagesToRead distinct ids have been seen. An id seen again is not counted twice. For
        /// example, with 2 to read and last lines "cont", "id B", "id A", the walk counts 3 lines,
        /// and the loop below adds nothing if the next line has another id.
        /// </summary>
        private int CalculateLinesCount(int messagesToRead, List<HistoryFileWithDate> allHistoryFiles, HistoryLoadingInfo historyLoadingInfo)
        {
            int linesCount = 0;
            var countedMessageIds = new List<Guid>();
            var lastMessageId = Guid.Empty;
            string line;
            int fileIndex = allHistoryFiles.IndexOf(allHistoryFiles.FirstOrDefault(x => x.FileName.Equals(historyLoadingInfo.LastHistorySourceName)));
            string currentFileName = historyLoadingInfo.LastHistorySourceName;
            int linesToSkip = historyLoadingInfo.LastItemIndex;
            Guid nextMessageId;

            while (messagesToRead > 0)
            {
                try
                {
                    line = ReadFileString(currentFileName, linesToSkip);
                }
                catch
                {
                    fileIndex++;
                    linesToSkip = 0;
                    if (fileIndex >= allHistoryFiles.Count)
                    {
                        break;
                    }
                    currentFileName = allHistoryFiles[fileIndex].FileName;
                    continue;
                }

                if (TryExtractMessageId(line, out var messageId) && !countedMessageIds.Contains(messageId))
                {
                    countedMessageIds.Add(messageId);
                    messagesToRead--;
                    lastMessageId = messageId;
                }
                linesCount++;
                linesToSkip++;
            }

            // Continues past the portion while following lines carry the same id as the last
            // counted message, so the whole message is included. Lines without an id belong to the
            // record whose first line comes next, and are counted only if that line has the id.
            int linesWithoutId = 0;
            do
            {
                try
                {
                    line = ReadFileString(allHistoryFiles[fileIndex].FileName, linesToSkip);
                }
                catch
                {
                    break;
                }

                if (!TryExtractMessageId(line, out nextMessageId))
                {
                    linesWithoutId++;
                    linesToSkip++;
                    nextMessageId = lastMessageId;
                    continue;
                }

                if (lastMessageId == nextMessageId)
                {
                    linesCount += linesWithoutId + 1;
                    linesWithoutId = 0;
                    linesToSkip++;
                }
            } while (lastMessageId == nextMessageId);

            return linesCount;
        }

        /// <summary>
        /// Finds the launch's log file for the message's date and throws IOException if it is
        /// absent. Each rebuilt record's text is returned as a TextContent.
        /// </summary>
        public async Task<List<IContent>> LoadRobotLaunchLogsAsync(Guid launchId, DateTime messageDateTime, ITaskContact contact)
        {
            List<IContent> robotLaunchLogs = new List<IContent>();

            var logPath = GetLaunchLogPath(launchId, contact.Paths.HistoryFolder, $"{messageDateTime.Date:dd.MM.yyyy}");

            if (!File.Exists(logPath))
            {
                throw new IOException("Logs file not found");
            }

            string[] lines = await GetAllLinesFromLaunchLogFileAsync(logPath);
            var logLines = GetLogLines(lines);

            foreach (var logLine in logLines)
            {
                var convertedItem = HistoryItemsConverter.ConvertStringToRobotLogHistoryItem(logLine);
                robotLaunchLogs.Add(new TextContent(convertedItem.Text, true));
            }

            return robotLaunchLogs;
        }

        /// <summary>
        /// The semaphore is released in finally, so a failed read does not leave the launch logs
        /// locked.
        /// </summary>
        private async Task<string[]> GetAllLinesFromLaunchLogFileAsync(string path)
        {
            RobotLogsLocker.Wait();

            string[] lines;

            try
            {
                lines = await _fileSystem.File.ReadAllLinesAsync(path);
            }
            finally
            {
                RobotLogsLocker.Release();
            }

            return lines;
        }

        /// <summary>
        /// Gives {launchId}_LaunchHistory_dd.MM.yyyy.txt, the name WriteRobotLogContent writes to.
        /// </summary>
        private string GetLaunchLogPath(Guid launchId, string historyFolder, string messageDate)
        {
            return Path.Combine(historyFolder, $"{launchId}_{LaunchHistoryPreffix}{messageDate}{ChatHistoryExtension}");
        }

        /// <summary>
        /// For example, the lines "a" and "b'☺" become one record "a", a newline, then "b". Lines
        /// after the last terminated record are dropped.
        /// </summary>
        private List<string> GetLogLines(string[] fileLines)
        {
            var logsMessages = new List<string>();
            var stringBuilder = new StringBuilder();
            for (int i = 0; i < fileLines.Length; i++)
            {
                // Lines not ending in Separator are joined, each followed by a newline, until a
                // terminating line completes the record.
                if (fileLines[i].EndsWith(Separator))
                {
                    if (stringBuilder.Length > 0)
                    {
                        stringBuilder.Append(fileLines[i]);
                        logsMessages.Add(GetTextWithoutSeparator(stringBuilder.ToString()));
                        stringBuilder.Clear();
                    }
                    else
                    {
                        logsMessages.Add(GetTextWithoutSeparator(fileLines[i]));
                    }
                }
                else
                {
                    stringBuilder.AppendLine(fileLines[i]);
                }
            }

            return logsMessages;
        }

        /// <summary>
        /// The logs message is remembered before writing, so content and log lines written
        /// afterwards are tied to it.
        /// </summary>
        public async Task WriteMessage(IContact contact, IMessage message)
        {
            if (message is RobotLogsMessage robotLogsMessage)
            {
                _lastReceivedRobotLogsMessage = robotLogsMessage;
            }
            var historyItems = HistoryItemsConverter.ConvertMessageToHistoryItems(message);
            await WriteHistoryItems(contact, historyItems, GetPathToHistoryFile(contact, ChatHistoryPreffix));
        }

        public async Task WriteContent(IContact contact, IContent content)
        {
            // The last logs message is passed as it stands, null if none has been written yet.
            var historyItems = HistoryItemsConverter.ConvertContentToHistoryItems(_lastReceivedRobotLogsMessage, content);
            await WriteHistoryItems(contact, historyItems, GetPathToHistoryFile(contact, ChatHistoryPreffix));
        }

        public async Task WriteRobotLogContent(IContact contact, IContent content)
        {
            // Timestamped with the logs message's DateTime and written to that launch's log file
            // for today's date.
            var logItem = HistoryItemsConverter.ConvertContentToLogItem(content, _lastReceivedRobotLogsMessage!.DateTime);

            var preffix = $"{_lastReceivedRobotLogsMessage.LaunchId}_{LaunchHistoryPreffix}";
            await WriteToFile(GetPathToHistoryFile(contact, preffix), logItem);
        }


        private async Task WriteHistoryItems(IContact contact, List<HistoryItem> historyItems, string pathToFile)
        {
            // New lines are appended at the end that backward reads skip from, so while paging is in
            // this file (or not started) the skip offset grows by the lines written. Otherwise the
            // next portion would repeat messages.
            if (string.IsNullOrEmpty(contact.HistoryLoadingInfo.LastHistorySourceName) || contact.HistoryLoadingInfo.LastHistorySourceName == pathToFile)
            {
                // Each line break in an item's serialized form adds one, so a record whose string
                // holds two line breaks moves the offset by 2.
                contact.HistoryLoadingInfo.LastItemIndex += historyItems.Sum(x => Regex.Matches(HistoryItemsConverter.ConvertHistoryItemToString(x, Separator), "\r\n|\r|\n").Count);
            }
            // Items are appended one by one, and each append takes the semaphore separately.
            foreach (var item in historyItems)
            {
                await WriteToFile(pathToFile, item);
            }
        }

        /// <summary>
        /// Appends on a thread-pool thread while holding HistoryLocker. AppendAllText creates the
        /// file if it does not exist.
        /// </summary>
        private async Task WriteToFile(string path, HistoryItem historyItem)
        {
            var fileString = HistoryItemsConverter.ConvertHistoryItemToString(historyItem, Separator);

            await Task.Run(() =>
            {
                HistoryLocker.Wait();
                _fileSystem.File.AppendAllText(path, fileString);
                HistoryLocker.Release();
            });
        }

        /// <summary>
        /// Uses RobotLogsLocker, the same semaphore the launch-log reader holds.
        /// </summary>
        private async Task WriteToFile(string path, RobotLogHistoryItem logItem)
        {
            var fileString = HistoryItemsConverter.ConvertRobotLogHistoryItemToString(logItem, Separator);

            await Task.Run(() =>
            {
                RobotLogsLocker.Wait();
                _fileSystem.File.AppendAllText(path, fileString);
                RobotLogsLocker.Release();
            });
        }

        /// <summary>
        /// Creates the folder on demand. The name uses today's local date, so writes roll over to a
        /// new file each day, and GetFilesToReadHistory parses that name back.
        /// </summary>
        private string GetPathToHistoryFile(IContact contact, string preffix)
        {
            if (!_fileSystem.Directory.Exists(contact.Paths.HistoryFolder))
            {
                _fileSystem.Directory.CreateDirectory(contact.Paths.HistoryFolder);
            }

            var name = $"{preffix}{DateTime.Today:dd.MM.yyyy}{ChatHistoryExtension}";
            return _fileSystem.Path.Combine(contact.Paths.HistoryFolder, name);
        }

        /// <summary>
        /// Ends every record in both chat and launch files, and readers split on it.
        /// </summary>
        private readonly static string Separator = "'☺";
        private readonly static string ChatHistoryPreffix = "ChatHistory_";
        private readonly static string LaunchHistoryPreffix = "LaunchHistory_";
        private readonly static string ChatHistoryExtension = ".txt";
        /// <summary>
        /// Static, so every instance in the process shares one lock for chat files and one for
        /// launch logs.
        /// </summary>
        private readonly static SemaphoreSlim HistoryLocker = new SemaphoreSlim(1, 1);
        private readonly static SemaphoreSlim RobotLogsLocker = new SemaphoreSlim(1, 1);
    }
}
