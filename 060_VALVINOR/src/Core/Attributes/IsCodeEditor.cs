using System;

namespace VALVINOR.Core.Attributes
{
    /// <summary>
    /// The property holds C# code edited in the code editor; a stored value is shown blocked. Applying it with no argument sets Value to true.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class IsCodeEditor : Attribute
    {
        public bool Value { get; private set; }

        public IsCodeEditor(bool value = true)
        {
            Value = value;
        }
    }
}
