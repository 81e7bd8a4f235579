using System.Collections.Generic;

namespace VALVINOR.Collections
{
    /// <summary>
    /// Names and values of a context at one moment, e.g. the final variables of a script run in
    /// parallel.
    /// </summary>
    public sealed class ContextSnapshot : Dictionary<string, object>
    {
        public ContextSnapshot(int capacity) : base(capacity)
        {
        }
    }
}
