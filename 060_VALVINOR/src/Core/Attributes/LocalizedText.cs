using System;
using System.Globalization;
using System.Reflection;
using System.Resources;

namespace VALVINOR.Core.Attributes
{
    /// <summary>
    /// Reads a text by key through a generated resource class (its static ResourceManager and
    /// Culture), so each part's resources load under the name their designer gives. Null when
    /// the key is missing.
    /// </summary>
    internal static class LocalizedText
    {
        private const BindingFlags StaticMembers = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static;

        public static string Get(Type resourceType, string key)
        {
            var manager = (ResourceManager)resourceType.GetProperty("ResourceManager", StaticMembers).GetValue(null);
            var culture = (CultureInfo)resourceType.GetProperty("Culture", StaticMembers).GetValue(null);
            return manager.GetString(key, culture);
        }
    }
}
