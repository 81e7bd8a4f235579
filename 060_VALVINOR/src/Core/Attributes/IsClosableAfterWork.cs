using System;

namespace VALVINOR.Core.Attributes
{
    /// <summary>
    /// The object the property holds is closed when the script ends. Applying it with no argument sets Value to true.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class IsClosableAfterWork : Attribute
    {
        public bool Value { get; private set; }

        public IsClosableAfterWork(bool value = true)
        {
            Value = value;
        }
    }
}
