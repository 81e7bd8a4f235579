using System;
using VALVINOR.Properties;

namespace VALVINOR.Core.Attributes
{
    /// <summary>
    /// A ScreenName whose text is the resource under the given key (LocalizedStrings by default).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property)]
    public class LocalizableScreenName : ScreenName
    {
        private readonly Type _resourceType;

        public LocalizableScreenName(string screenNameKey, Type resourceType = null) : base(screenNameKey)
        {
            _resourceType = resourceType ?? typeof(LocalizedStrings);
        }

        public override string Value => LocalizedText.Get(_resourceType, ScreenNameValue);
    }
}
