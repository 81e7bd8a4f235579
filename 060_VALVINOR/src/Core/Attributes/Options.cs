using System;

namespace VALVINOR.Core.Attributes
{
    /// <summary>
    /// The option IDs under which the property is shown; a property without it shows under all options.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class Options : Attribute
    {
        public int[] Value { get; private set; }

        public Options(params int[] value)
        {
            Value = value;
        }
    }
}
