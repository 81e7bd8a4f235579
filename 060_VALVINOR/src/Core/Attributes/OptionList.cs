using System;

namespace VALVINOR.Core.Attributes
{
    /// <summary>
    /// The names of the activity's options, in option-ID order.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class OptionList : Attribute
    {
        /// <summary>
        /// Virtual, so derived attributes can supply the names in some other way.
        /// </summary>
        public virtual string[] Value { get { return OptionListValue; } }

        protected string[] OptionListValue;

        public OptionList(params string[] value)
        {
            OptionListValue = value;
        }
    }
}
