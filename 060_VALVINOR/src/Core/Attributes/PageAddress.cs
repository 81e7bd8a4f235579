using System;

namespace VALVINOR.Core.Attributes
{
    /// <summary>
    /// The name of the documentation page describing the activity.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class PageAddress : Attribute
    {
        public string Value { get; private set; }

        public PageAddress(string value)
        {
            Value = value;
        }
    }
}
