using System;
using VALVINOR.Properties;

namespace VALVINOR.Core.Attributes
{
    /// <summary>
    /// A PathAttribute whose text is the resource under the given key (LocalizedStrings by default).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class LocalizablePath : PathAttribute
    {
        private readonly Type _resourceType;

        public LocalizablePath(string pathKey, Type resourceType = null) : base(pathKey)
        {
            _resourceType = resourceType ?? typeof(LocalizedStrings);
        }

        public override string Value => LocalizedText.Get(_resourceType, PathValue);
    }
}
