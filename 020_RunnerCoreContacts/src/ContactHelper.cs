/*
 * Derives contact display names from project paths or project names. It strips archive extensions,
 * replaces forbidden punctuation with underscores, collapses repeated spaces and caps the length
 * at 32, then appends a numbered suffix when the name is already taken. It also issues contact
 * Guids that avoid those in use and the reserved runner Guid, and opens a folder in the platform
 * file manager. The public regexes validate icon letters and display names, while the private
 * replace regex drives the sanitising. GetDefaultUniqueDisplayName is the usual entry point and
 * chains GetDefaultDisplayName with MakeNewUniqueDisplayName.
 */
using Runner.Core.Util;
using System.Diagnostics;
using System.Text;
using System.Text.RegularExpressions;

namespace Runner.Core.Contacts
{
    public static partial class ContactHelper
    {
        public static readonly string runnerName = "EVVIVIO Runner";

        public static readonly string lowerRunnerName = "evvivio runner";

        public static readonly int MaxContactDisplayNameLength = 32;
        public static readonly int MaxContactDescriptionLength = 32;
        public static readonly int MaxRepresentationLength = 200;
        public static readonly int MaxIconCharactersLength = 2;

        /// <summary>
        /// Matches one or two letters, digits or listed symbols, in line with
        /// MaxIconCharactersLength.
        /// </summary>
        public static readonly Regex ContactCharactersRegex = ContactCharactersRegexGenerate();

        /// <summary>
        /// Accepts 1 to 32 allowed characters, each optionally followed by one space, and must end
        /// on a non-space, so leading, trailing and doubled spaces fail.
        /// </summary>
        public static readonly Regex ContactDisplayNameRegex = ContactDisplayNameRegexGenerate();

        public static readonly Regex DuplicateSpacesRegex = DuplicateSpacesRegexGenerate();

        public static readonly Regex TaskContactDisplayNameReplaceRegex = TaskContactDisplayNameReplaceRegexGenerate();

        private const string ReplacementSymbol = "_";

        private const string TarGzExtension = ".tar.gz";
        private const string ZipExtension = ".zip";

        private static readonly int MaxTaskContactDisplayNameLength = 32;

        /// <summary>
        /// Gets new unique name based on supplied name and existing names.
        /// </summary>
        /// <param name="supposedName">Supplied name.</param>
        /// <param name="existingNames">Existing names.</param>
        /// <param name="isPath">Supposed name is a path or not.</param>
        /// <returns>New unique name.</returns>
        public static string GetDefaultUniqueDisplayName(string supposedName, List<string> existingNames, bool isPath = true)
        {
            string newName = GetDefaultDisplayName(supposedName, isPath);

            // List.Contains compares exactly and case-sensitively, so "Demo" and "demo" count as
            // different names.
            if (existingNames.Contains(newName))
            {
                newName = MakeNewUniqueDisplayName(newName, existingNames);
            }

            return newName;
        }

        public static Guid MakeNewUniqueContactGuid(List<Guid> guidsInUse)
        {
            // Adds the reserved runner Guid to the caller's own list, so the caller sees it
            // afterwards; the loop then draws new Guids until one is absent from that list.
            guidsInUse.Add(ReservedGuids.RunnerContactGuid);

            Guid newGuid;

            while (guidsInUse.Contains(newGuid = Guid.NewGuid()));

            return newGuid;
        }

        public static string GetDefaultDisplayName(string projectPath, bool isPath = true)
        {
            string defaultName;
            if (isPath)
            {
                defaultName = GetNameFromPath(projectPath);
            }
            else
            {
                defaultName = GetNameFromProjectName(projectPath);
            }

            defaultName = FilterDisallowSymbols(defaultName);

            return defaultName;
        }

        private static string GetNameFromProjectName(string projectPath)
        {
            // Example: "Demo.zip" loses its extension, passes the filter unchanged and stays
            // "Demo".
            return Path.GetFileNameWithoutExtension(FilterDisallowSymbols(FilterExtension(projectPath)));
        }

        private static string GetNameFromPath(string projectPath)
        {
            // Example: "/home/x/Demo.zip" becomes "Demo" here, and the later steps leave it
            // unchanged.
            string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(projectPath);
            return FilterDisallowSymbols(FilterExtension(fileNameWithoutExtension));
        }

        private static string FilterExtension(string projectPath)
        {
            string projectPathWithoutExtension = projectPath;
            if (projectPath.EndsWith(TarGzExtension, StringComparison.OrdinalIgnoreCase))
            {
                // Both checks test the original string and ignore case, so "App.TAR.GZ" becomes
                // "App".
                projectPathWithoutExtension = projectPath[..^TarGzExtension.Length];
            }

            if (projectPath.EndsWith(ZipExtension, StringComparison.OrdinalIgnoreCase))
            {
                projectPathWithoutExtension = projectPath[..^ZipExtension.Length];
            }

            return projectPathWithoutExtension;
        }

        private static string FilterDisallowSymbols(string lastPart)
        {
            // Only spaces are trimmed, and this happens before replacement, so "a.b  c" becomes
            // "a_b  c" and then "a_b c".
            lastPart = lastPart.Trim(' ');
            lastPart = TaskContactDisplayNameReplaceRegex.Replace(lastPart, ReplacementSymbol);
            lastPart = DuplicateSpacesRegex.Replace(lastPart, " ");
            if (lastPart.Length > MaxContactDisplayNameLength)
            {
                // Keeps only the first MaxContactDisplayNameLength characters, so a 40-character
                // name is cut to 32.
                lastPart = lastPart.Remove(MaxContactDisplayNameLength);
            }

            return lastPart;

        }

        private static string MakeNewUniqueDisplayName(string oldName, List<string> allNames)
        {
            List<string> namesContainOldName = allNames.Where(x => x.Contains(oldName)).ToList();
            int postfixNumber = 1;
            string newName;
            do
            {
                // Suffixes start at (2): with "Foo" and "Foo (2)" taken, "Foo (3)" is returned.
                postfixNumber += 1;
                newName = oldName + $" ({postfixNumber})";
                if (newName.Length > MaxContactDisplayNameLength)
                {
                    // Long names are shortened at the end of the base name: a 32-character name
                    // plus " (2)" is 36 long, so offset 4 cuts the base to 28 and the result is
                    // 32.
                    int offset = newName.Length - MaxTaskContactDisplayNameLength;
                    newName = newName.Remove(oldName.Length - offset, offset);

                }
            }
            while (namesContainOldName.Contains(newName) || allNames.Contains(newName));

            return newName;
        }

        public static void OpenFolder(string folderPath)
        {
            // Returns silently when the folder is missing or the platform is not Linux, Windows or
            // macOS.
            if (!Directory.Exists(folderPath))
            {
                return;
            }

            string explorerPath;
            if (OperatingSystem.IsLinux())
            {
                explorerPath = "xdg-open";
            }
            else if (OperatingSystem.IsWindows())
            {
                explorerPath = "explorer";
            }
            else if (OperatingSystem.IsMacOS())
            {
                explorerPath = "open";
            }
            else
            {
                return;
            }

            ProcessStartInfo startInfo = new()
            {
                FileName =
                explorerPath,
                RedirectStandardOutput = true,
                UseShellExecute = false,
                StandardOutputEncoding = Encoding.GetEncoding("utf-8"),
            };
            // ArgumentList passes the absolute path as a single argument, so spaces in it need no
            // quoting.
            startInfo.ArgumentList.Add(Path.GetFullPath(folderPath));

            Process.Start(startInfo);
        }

        [GeneratedRegex("^[\\p{L}\\p{N}_\\-+~`,\\[\\]\\(\\)№]{1,2}$", RegexOptions.Compiled)]
        private static partial Regex ContactCharactersRegexGenerate();
        [GeneratedRegex("^([\\p{L}\\p{N}_\\-+~`,№<>\\(\\)\\{\\}\\[\\]\\-\\|]( ){0,1}){1,32}(?<=\\S)$", RegexOptions.Compiled)]
        private static partial Regex ContactDisplayNameRegexGenerate();
        [GeneratedRegex("( ){2,}", RegexOptions.Compiled)]
        private static partial Regex DuplicateSpacesRegexGenerate();
        /// <summary>
        /// Every character matched here is replaced with ReplacementSymbol by
        /// FilterDisallowSymbols.
        /// </summary>
        [GeneratedRegex("[:;'\"!@#\\?\\$%\\^&\\*\\+=\\<\\>\\|\\\\\\/\\.]", RegexOptions.Compiled)]
        private static partial Regex TaskContactDisplayNameReplaceRegexGenerate();
    }
}
