using System;
using System.Linq;
using VALVINOR.Properties;

namespace VALVINOR.Core.Attributes
{
    /// <summary>
    /// An OptionsDescriptions whose texts are the resources under the given keys (LocalizedStrings by default).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class LocalizableOptionsDescriptions : OptionsDescriptions
    {
        private readonly Type _resourceType;

        public LocalizableOptionsDescriptions(params string[] descriptionKeys) : this(typeof(LocalizedStrings), descriptionKeys)
        {
        }

        public LocalizableOptionsDescriptions(Type resourceType, params string[] descriptionKeys) : base(descriptionKeys)
        {
            _resourceType = resourceType;
        }

        public override string[] Value => OptionsDescriptionsValue.Select(key => LocalizedText.Get(_resourceType, key)).ToArray();
    }
}
