using System;

namespace VALVINOR.Core.Attributes
{
    /// <summary>
    /// The activity is hidden from the panel and only used as a child of other steps. Applying it with no argument sets Value to true.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class NotForUser : Attribute
    {
        public bool Value { get; private set; }

        public NotForUser(bool value = true)
        {
            Value = value;
        }
    }
}
