using System;
using System.IO;
using VALVINOR.Enums;

namespace VALVINOR.Core.Attributes
{
    /// <summary>
    /// The activity's icon: a resource embedded in the assembly of the given type, read when the
    /// attribute is created. An .svg name gives ImageKind.Svg, any other a bitmap; a missing
    /// resource leaves ImageData null.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ImageAttribute : Attribute
    {
        public byte[] ImageData { get; }

        public ImageKind ImageKind { get; }

        public ImageAttribute(Type type, string resourceName)
        {
            using var stream = type.Assembly.GetManifestResourceStream(resourceName);
            if (stream != null)
            {
                using var memory = new MemoryStream();
                stream.CopyTo(memory);
                ImageData = memory.ToArray();
                ImageKind = resourceName.EndsWith(".svg", StringComparison.OrdinalIgnoreCase) ? ImageKind.Svg : ImageKind.Bitmap;
            }
        }
    }
}
