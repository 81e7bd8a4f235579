using System;

namespace VALVINOR.Core.Attributes
{
    /// <summary>
    /// The activity is marked as deprecated. Applying it with no argument sets Value to true.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class Deprecated : Attribute
    {
        public bool Value { get; private set; }

        public Deprecated(bool value = true)
        {
            Value = value;
        }
    }
}
