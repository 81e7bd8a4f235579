/*
 * Module-level attribute that stores a single integer version. It allows one instance per module
 * and is not inherited.
 */
using System;

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
    internal sealed class RefSafetyRulesAttribute : Attribute
    {
        public readonly int Version;

        public RefSafetyRulesAttribute(int m)
        {
            Version = m;
        }
    }
}
