/*
 * Gathers the on-disk locations the contact path classes use: root folders under the user's local
 * application data folder, fixed settings file names, and helpers that join a contact folder with
 * a subfolder or file name. The path classes first get a contact folder from BuildContactPath or
 * BuildMasterTaskImpactContactPath, then pass that folder to the history, launches and settings
 * helpers, so the derived paths share one root. It also shortens long paths for display by cutting
 * out middle folders.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace Runner.Core.Contacts.Paths
{
    public class PathBuilder
    {
        private static readonly string Ellipsis = "...";

        /// <summary>
        /// Read once when the type initializes; the root folder constants below are combined from
        /// it.
        /// </summary>
        private static readonly string LocalAppDataPath =
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

        public static readonly string DefalutContactsFolderPath = Path.Combine(LocalAppDataPath, "EVVIVIO", "Runner", "Contacts");
        public static readonly string DefalutRunnerFolderPath = Path.Combine(LocalAppDataPath, "EVVIVIO", "Runner");
        public static readonly string DefaultCustomContactsLibsFolder = Path.Combine(DefalutContactsFolderPath, "CustomContacts");
        /// <summary>
        /// A bare relative folder name, not combined with any root.
        /// </summary>
        public static readonly string DefalutSubfolderMasterTaskImpactContactFolderPath = "Tasks";

        /// <summary>
        /// Extensions are listed without a leading dot.
        /// </summary>
        public static readonly string[] EvvivioProjectExtensions = { "pixproj", "zip" };

        public static readonly string JsonExtension = "json";
        public static readonly string LibraryExtension = "dll";

        public static readonly string DefaultSettingsFilename = "ContactSettings.json";
        public static readonly string RunnerSettingsFilename = "RunnerContactSettings.json";
        public static readonly string LocalTaskSettingsFilename = "LocalTaskContactSettings.json";
        public static readonly string MasterTaskSettingsFilename = "MasterTaskContactSettings.json";
        public static readonly string MasterConnectionSettingsFilename = "MasterConnectionContactSettings.json";
        public static readonly string CustomContactSettingsFilename = "CustomContactSettings.json";
        public static readonly string MasterTaskImpactSettingsFilename = "MasterTaskImpactContactSettings.json";

        public static readonly string[] ImageExtensions = { "jpeg", "jpg", "bmp", "gif", "png" };
        private static readonly string HistoryFolder = "History";
        private static readonly string LaunchesFolder = "Launches";

        /// <summary>
        /// Appends the display name as one subfolder of the contacts root; because Path.Combine
        /// drops earlier arguments when a later one is rooted, a rooted name replaces the root, and
        /// a null name throws.
        /// </summary>
        public static string BuildContactPath(string contactDisplayName)
        {
            return Path.Combine(DefalutContactsFolderPath, contactDisplayName);
        }

        /// <summary>
        /// Uses the GUID's default hyphenated text form as the folder name.
        /// </summary>
        public static string BuildMasterTaskImpactContactPath(Guid guid)
        {
            return Path.Combine(DefalutContactsFolderPath, guid.ToString());
        }

        public static string BuildLaunchesPath(string contactPath)
        {
            // A null folder becomes empty, so the result is the relative name Launches alone
            // instead of an exception; the settings file helpers below follow the same rule and
            // return the bare file name.
            if (contactPath == null) contactPath = string.Empty;
            return Path.Combine(contactPath, LaunchesFolder);
        }

        public static string BuildHistoryPath(string contactPath)
        {
            // A null contactPath throws ArgumentNullException from Path.Combine.
            return Path.Combine(contactPath, HistoryFolder);
        }

        public static string BuildLocalTaskSettingsFilename(string contactPath)
        {
            if (contactPath == null) contactPath = string.Empty;
            return Path.Combine(contactPath, LocalTaskSettingsFilename);
        }

        public static string BuildMasterTaskSettingsFilename(string contactPath)
        {
            if (contactPath == null) contactPath = string.Empty;
            return Path.Combine(contactPath, MasterTaskSettingsFilename);
        }

        public static string BuildMasterConnectionSettingsFilename(string contactPath)
        {
            if (contactPath == null) contactPath = string.Empty;
            return Path.Combine(contactPath, MasterConnectionSettingsFilename);
        }

        public static string BuildRunnerSettingsFilename(string contactPath)
        {
            if (contactPath == null) contactPath = string.Empty;
            return Path.Combine(contactPath, RunnerSettingsFilename);
        }

        public static string BuildCustomContactSettingsFilename(string contactPath)
        {
            if (contactPath == null) contactPath = string.Empty;
            return Path.Combine(contactPath, CustomContactSettingsFilename);
        }

        public static string BuildLaunchFilename(string launchesFolder, string guid)
        {
            // The guid text is used as given, so folder L and guid abc give L\abc.json with a
            // backslash separator.
            return Path.Combine(launchesFolder, guid + "." + JsonExtension);
        }

        public static string BuildMasterTaskImpactSettingsFilename(string contactPath)
        {
            return Path.Combine(contactPath, MasterTaskImpactSettingsFilename);
        }

        public static string BuildProjectFolderPath(string projectFullFileName)
        {
            // Returns the full path of the containing directory, so C:\p\x.zip gives C:\p.
            var parent = Directory.GetParent(projectFullFileName);
            return parent.FullName;
        }

        // displays the full path... but removes a portion of the filePath if needed to get at most maxLength characters
        public static string BuildDisplayPath(string filePath, int maxLength)
        {
            if (string.IsNullOrEmpty(filePath)) return string.Empty;
            if (filePath.Length <= maxLength) return filePath;

            // try to be smart and remove the middle chunk of the filepath to get under maxLength
            var sb = new StringBuilder();
            // Starts from the full length plus the ellipsis and its separator, which the shortened
            // result will contain; each removed part then subtracts its own length plus one
            // separator.
            var filePathLength = filePath.Length + Ellipsis.Length + 1; // +1 for Path.DirectorySeparatorChar

            // iteratively chop/replace the middle chunk
            var pathParts = filePath.Split(Path.DirectorySeparatorChar).ToList();
            var pathPartCount = pathParts.Count();

            // With fewer than three parts there is no middle part to cut, so the path comes back
            // unchanged even when it is longer than maxLength.
            if (pathPartCount <= 2)
            {
                return filePath; // odd...
            }

            var newStringIndex = 0;

            // Runs at least once, because the starting length always exceeds maxLength at this
            // point.
            while (filePathLength > maxLength)
            {
                // Once only two parts remain the loop stops, and the result can still be longer
                // than maxLength.
                if (pathPartCount <= 2) // nothing left to remove
                {
                    break;
                }

                // With at least three parts, count/2 is never the first or last index, so the root
                // and the file name survive. Trace: C:\a\bb\ccc\file.txt (20 chars) with maxLength
                // 15 starts at 24, removes bb (21), ccc (17), then a (15), leaving [C:, file.txt]
                // with index 1.
                newStringIndex = pathPartCount / 2;
                filePathLength -= pathParts[newStringIndex].Length + 1; // +1 for Path.DirectorySeparatorChar
                pathPartCount -= 1;
                pathParts.RemoveAt(newStringIndex);
            }

            for (var i = 0; i < pathPartCount; i++)
            {
                // The ellipsis goes where the last part was removed, so the trace above gives
                // C:\...\file.txt, exactly 15 characters.
                if (i == newStringIndex)
                {
                    sb.Append(string.Format("{0}{1}", Ellipsis, Path.DirectorySeparatorChar));
                    sb.Append(string.Format("{0}{1}", pathParts[i], Path.DirectorySeparatorChar));
                }
                else
                {
                    sb.Append(string.Format("{0}{1}", pathParts[i], Path.DirectorySeparatorChar));
                }
            }

            // remove the trailing separator we always add
            return sb.ToString().TrimEnd(Path.DirectorySeparatorChar);
        }
    }
}
