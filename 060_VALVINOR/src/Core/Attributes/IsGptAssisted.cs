using System;

namespace VALVINOR.Core.Attributes
{
    /// <summary>
    /// The activity's steps offer GPT assistance. Applying it with no argument sets Value to true.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class IsGptAssisted : Attribute
    {
        public bool Value { get; private set; }

        public IsGptAssisted(bool value = true)
        {
            Value = value;
        }
    }
}
