using System;

namespace VALVINOR.Core.Attributes
{
    /// <summary>
    /// The descriptions of the activity's options, in option-ID order.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class OptionsDescriptions : Attribute
    {
        /// <summary>
        /// Virtual, so derived attributes can supply the texts in some other way.
        /// </summary>
        public virtual string[] Value { get { return OptionsDescriptionsValue; } }

        protected string[] OptionsDescriptionsValue;

        public OptionsDescriptions(params string[] value)
        {
            OptionsDescriptionsValue = value;
        }
    }
}
