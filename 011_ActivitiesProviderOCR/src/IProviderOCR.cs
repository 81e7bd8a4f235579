using System.Collections.Generic;
using System.Drawing;

namespace Activities.ProviderOCR
{
    /// <summary>
    /// Definition of the OCR service consumer.
    /// </summary>
    public interface IProviderOCR
    {
        /// <summary>
        /// Run OCR service over a bitmap-like item.
        /// </summary>
        /// <param name="picture">Image to extract text.</param>
        Dictionary<Rectangle, string> Run(Bitmap picture);

        /// <summary>
        /// Run OCR service over a file with a image.
        /// </summary>
        /// <param name="pathImage">Path of the file.</param>
        Dictionary<Rectangle, string> Run(string pathImage);
    }
}
