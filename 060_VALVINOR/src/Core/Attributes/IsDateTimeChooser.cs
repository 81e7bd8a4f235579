using System;

namespace VALVINOR.Core.Attributes
{
    /// <summary>
    /// The step editor offers a date and time picker for the property. Applying it with no argument sets Value to true.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class IsDateTimeChooser : Attribute
    {
        public bool Value { get; private set; }

        public IsDateTimeChooser(bool value = true)
        {
            Value = value;
        }
    }
}
