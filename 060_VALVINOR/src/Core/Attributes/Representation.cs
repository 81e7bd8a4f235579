using System;

namespace VALVINOR.Core.Attributes
{
    /// <summary>
    /// The text a step of the activity shows in the script.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class Representation : Attribute
    {
        /// <summary>
        /// Virtual, so derived attributes can supply the text in some other way.
        /// </summary>
        public virtual string Value { get { return RepresentationValue; } }

        protected string RepresentationValue = "";

        public Representation(string value)
        {
            RepresentationValue = value;
        }
    }
}
