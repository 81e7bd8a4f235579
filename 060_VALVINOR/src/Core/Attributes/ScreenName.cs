/*
 * Attribute holding a display name for a class or property; the virtual Value returns a protected
 * field that subclasses may replace.
 */
using System;

namespace VALVINOR.Core.Attributes
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property)]
    public class ScreenName : Attribute
    {
        public virtual string Value { get { return ScreenNameValue; } }

        protected string ScreenNameValue = "";

        public ScreenName(string value)
        {
            ScreenNameValue = value;
        }
    }
}
