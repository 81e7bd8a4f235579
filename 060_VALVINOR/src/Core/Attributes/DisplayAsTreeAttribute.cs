using System;

namespace VALVINOR.Core.Attributes
{
    /// <summary>
    /// Steps of the activity are shown as a tree (less padding, own background for child containers). Applying it with no argument sets Value to true.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class DisplayAsTreeAttribute : Attribute
    {
        public bool Value { get; private set; }

        public DisplayAsTreeAttribute(bool value = true)
        {
            Value = value;
        }
    }
}
