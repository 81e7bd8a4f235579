using System;

namespace VALVINOR.Core.Attributes
{
    /// <summary>
    /// The step editor offers an image picker for the property. Applying it with no argument sets Value to true.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class IsImageChooser : Attribute
    {
        public bool Value { get; private set; }

        public IsImageChooser(bool value = true)
        {
            Value = value;
        }
    }
}
