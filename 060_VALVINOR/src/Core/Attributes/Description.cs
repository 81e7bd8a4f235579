/*
 * Attribute holding a description string for a class or property; the virtual Value returns a
 * protected field that subclasses may replace.
 */
using System;

namespace VALVINOR.Core.Attributes
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property)]
    public class Description : Attribute
    {
        public virtual string Value { get { return DescriptionValue; } }

        protected string DescriptionValue = "";

        public Description(string value)
        {
            DescriptionValue = value;
        }
    }
}
