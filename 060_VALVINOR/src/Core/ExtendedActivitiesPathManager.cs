using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace VALVINOR.Core
{
    /// <summary>
    /// Finds the activity assemblies a project brings along: Activities*.dll files in the
    /// project's folder and below it.
    /// </summary>
    public static class ExtendedActivitiesPathManager
    {
        /// <param name="path">The project folder, or a file (script) inside it.</param>
        public static IEnumerable<string> GetAllExtendedActivitiesForPath(string path)
        {
            var directory = File.Exists(path) ? System.IO.Path.GetDirectoryName(path) : path;
            if (string.IsNullOrEmpty(directory) || !Directory.Exists(directory))
            {
                return Enumerable.Empty<string>();
            }

            return Directory.EnumerateFiles(directory, "Activities*.dll", SearchOption.AllDirectories).ToList();
        }
    }
}
