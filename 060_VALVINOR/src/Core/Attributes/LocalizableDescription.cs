using System;
using VALVINOR.Properties;

namespace VALVINOR.Core.Attributes
{
    /// <summary>
    /// A Description whose text is the resource under the given key (LocalizedStrings by default).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property)]
    public class LocalizableDescription : Description
    {
        private readonly Type _resourceType;

        public LocalizableDescription(string descriptionKey, Type resourceType = null) : base(descriptionKey)
        {
            _resourceType = resourceType ?? typeof(LocalizedStrings);
        }

        public override string Value => LocalizedText.Get(_resourceType, DescriptionValue);
    }
}
