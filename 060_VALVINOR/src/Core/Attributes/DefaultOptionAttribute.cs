using System;

namespace VALVINOR.Core.Attributes
{
    /// <summary>
    /// The option ID a new step of the activity starts with.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class DefaultOptionAttribute : Attribute
    {
        public int Value { get; private set; }

        public DefaultOptionAttribute(int value)
        {
            Value = value;
        }
    }
}
