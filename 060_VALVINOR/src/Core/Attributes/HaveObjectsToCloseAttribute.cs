using System;

namespace VALVINOR.Core.Attributes
{
    /// <summary>
    /// The activity opens objects that must be closed at the end. Applying it with no argument sets Value to true.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class HaveObjectsToCloseAttribute : Attribute
    {
        public bool Value { get; private set; }

        public HaveObjectsToCloseAttribute(bool hasObjects = true)
        {
            Value = hasObjects;
        }
    }
}
