// Stands in for ZXing.Windows.Compatibility.BarcodeReader (ZXing.Net.Bindings.Windows.Compatibility is not served):
// ZXing.Net's reader fed with a System.Drawing.Bitmap.
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;

namespace ZXing.Windows.Compatibility;

[SupportedOSPlatform("windows")]
public class BarcodeReader : BarcodeReader<Bitmap>
{
    public BarcodeReader() : base(ToLuminanceSource)
    {
    }

    private static LuminanceSource ToLuminanceSource(Bitmap bitmap)
    {
        // 32bpp rows have no padding, so the locked bits are exactly what RGBLuminanceSource reads.
        var data = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
        try
        {
            var bytes = new byte[data.Stride * data.Height];
            Marshal.Copy(data.Scan0, bytes, 0, bytes.Length);
            return new RGBLuminanceSource(bytes, bitmap.Width, bitmap.Height, RGBLuminanceSource.BitmapFormat.BGRA32);
        }
        finally
        {
            bitmap.UnlockBits(data);
        }
    }
}
