/*
 * Maps a source string plus class name to an assembly that is already loaded, keyed by an MD5 hash
 * of the two turned into a Guid. The dictionary has no lock of its own; the shown caller uses it
 * only while holding its upgradeable lock.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime;
using System.Security.Cryptography;
using System.Text;

namespace CodeContractor.Helpers
{
    internal static class EmitAssemblyCache
    {
        private static readonly Dictionary<Guid, Assembly> _assemblyCache = new();

        private static readonly Lazy<MD5> _md5Lazy = new Lazy<MD5>(() => MD5.Create());

        public static bool TryGetAssembly(string expression, string classType, out Assembly assembly)
        {
            return _assemblyCache.TryGetValue(GetGuid(expression, classType), out assembly);
        }

        public static void AddAssembly(string expression, string classType, Assembly assembly)
        {
            // Dictionary.Add throws if the key already exists, so callers look it up first.
            _assemblyCache.Add(GetGuid(expression, classType), assembly);
        }

        private static Guid GetGuid(string expression, string classType)
        {
            var key = expression + "_EVVIVIO_GENERATED_" + classType;
            byte[] keyBytes = Encoding.UTF8.GetBytes(key);

            byte[] hash;
            lock (_md5Lazy)
            {
                hash = _md5Lazy.Value.ComputeHash(keyBytes);
            }

            // MD5 yields 16 bytes, exactly what this Guid constructor needs.
            return new Guid(hash);
        }
    }
}
