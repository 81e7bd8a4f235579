using System;

namespace VALVINOR.Core.Attributes
{
    /// <summary>
    /// The step editor shows the property as a check box. Applying it with no argument sets Value to true.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class IsCheckBox : Attribute
    {
        public bool Value { get; private set; }

        public IsCheckBox(bool value = true)
        {
            Value = value;
        }
    }
}
