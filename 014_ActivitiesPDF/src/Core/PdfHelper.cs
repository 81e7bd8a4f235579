/*
 * Derives an image buffer's bits per pixel from its byte length and pixel dimensions.
 */
using System;

namespace Activities.PDF.Core
{
    class PdfHelper
    {
        internal static int BitsPerPixel(ReadOnlySpan<byte> bytes, int width, int height)
        {
            // For example, 30000 bytes at 100 by 100 gives 240000 / 10000 = 24; integer division
            // drops any remainder.
            return (bytes.Length * 8) / (width * height);
        }
    }
}
