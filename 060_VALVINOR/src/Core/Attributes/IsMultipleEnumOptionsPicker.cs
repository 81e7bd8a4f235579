using System;

namespace VALVINOR.Core.Attributes
{
    /// <summary>
    /// The step editor lets the user pick several members of the property's flags enum. Applying it with no argument sets Value to true.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class IsMultipleEnumOptionsPicker : Attribute
    {
        public bool Value { get; private set; }

        public IsMultipleEnumOptionsPicker(bool value = true)
        {
            Value = value;
        }
    }
}
