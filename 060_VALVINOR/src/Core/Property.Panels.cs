using System.Reflection;
using VALVINOR.Core.Attributes;

namespace VALVINOR.Core
{
    public partial class Property
    {
        public bool IsCodeEditor => PropertyInfo.GetCustomAttribute<IsCodeEditor>()?.Value ?? false;

        /// <summary> The step editor offers an element picker: the property names a visual provider, or a converter choosing one. </summary>
        public bool IsVisualProviderEnabled =>
            PropertyInfo.GetCustomAttribute<VisualProviderAttribute>() != null || PropertyInfo.GetCustomAttribute<VisualProviderConverterAttribute>() != null;
    }
}
