using System;
using System.Linq;
using VALVINOR.Properties;

namespace VALVINOR.Core.Attributes
{
    /// <summary>
    /// An OptionList whose names are the resources under the given keys (LocalizedStrings by default).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class LocalizableOptionList : OptionList
    {
        private readonly Type _resourceType;

        public LocalizableOptionList(params string[] optionKeys) : this(typeof(LocalizedStrings), optionKeys)
        {
        }

        public LocalizableOptionList(Type resourceType, params string[] optionKeys) : base(optionKeys)
        {
            _resourceType = resourceType;
        }

        public override string[] Value => OptionListValue.Select(key => LocalizedText.Get(_resourceType, key)).ToArray();
    }
}
