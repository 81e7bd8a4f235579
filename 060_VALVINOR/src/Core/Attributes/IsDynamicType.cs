using System;

namespace VALVINOR.Core.Attributes
{
    /// <summary>
    /// The output property's type follows the value of the named property (e.g. a loop's
    /// iterator takes the item type of its collection).
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class IsDynamicType : Attribute
    {
        public string Value { get; private set; }

        public IsDynamicType(string value)
        {
            Value = value;
        }
    }
}
