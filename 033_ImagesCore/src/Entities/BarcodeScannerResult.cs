using System.Drawing;

namespace Images.Core.Entities;

/// <summary>
/// One barcode read from a picture.
/// </summary>
public class BarcodeScannerResult
{
    public string Text { get; set; }

    public ZXing.BarcodeFormat BarcodeFormat { get; set; }

    /// <summary>
    /// The top-most, then left-most, result point of the barcode.
    /// </summary>
    public Point Point { get; set; }
}
