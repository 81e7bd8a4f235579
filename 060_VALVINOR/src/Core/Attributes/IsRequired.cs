using System;

namespace VALVINOR.Core.Attributes
{
    /// <summary>
    /// The property must be given a value. Applying it with no argument sets Value to true.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class IsRequired : Attribute
    {
        public bool Value { get; private set; }

        public IsRequired(bool isRequired = true)
        {
            Value = isRequired;
        }
    }
}
