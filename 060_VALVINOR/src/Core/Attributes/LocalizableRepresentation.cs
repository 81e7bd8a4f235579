using System;
using VALVINOR.Properties;

namespace VALVINOR.Core.Attributes
{
    /// <summary>
    /// A Representation whose text is the resource under the given key (LocalizedStrings by default).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class LocalizableRepresentation : Representation
    {
        private readonly Type _resourceType;

        public LocalizableRepresentation(string representationKey, Type resourceType = null) : base(representationKey)
        {
            _resourceType = resourceType ?? typeof(LocalizedStrings);
        }

        public override string Value => LocalizedText.Get(_resourceType, RepresentationValue);
    }
}
