using System;
using System.Collections.Generic;
using System.Linq;
using VALVINOR.Properties;

namespace VALVINOR.Core.Attributes
{
    /// <summary>
    /// Search tags of the activity. A tag with an entry in LocalizedTags reads as that text.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class Tags : Attribute
    {
        private readonly string[] _tags;

        public List<string> Value => _tags.Select(tag => LocalizedText.Get(typeof(LocalizedTags), tag) ?? tag).ToList();

        public Tags(params string[] tags)
        {
            _tags = tags;
        }
    }
}
