using System;

namespace VALVINOR.Core.Attributes
{
    /// <summary>
    /// The step editor shows a link to the given address beside the property.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class IsLinkSelector : Attribute
    {
        public string Link { get; }

        public bool Value { get; }

        public IsLinkSelector(string link, bool value = true)
        {
            Link = link;
            Value = value;
        }
    }
}
