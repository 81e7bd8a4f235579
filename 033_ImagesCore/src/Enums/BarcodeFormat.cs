namespace Images.Core.Enums;

/// <summary>
/// Barcode formats to look for; each value equals the <see cref="ZXing.BarcodeFormat"/> of the same name.
/// </summary>
[Flags]
public enum BarcodeFormat
{
    AZTEC = 1,
    CODABAR = 2,
    CODE_39 = 4,
    CODE_93 = 8,
    CODE_128 = 16,
    DATA_MATRIX = 32,
    EAN_8 = 64,
    EAN_13 = 128,
    ITF = 256,
    MAXICODE = 512,
    PDF_417 = 1024,
    QR_CODE = 2048,
    RSS_14 = 4096,
    RSS_EXPANDED = 8192,
    UPC_A = 16384,
    UPC_E = 32768,
    All_1D = UPC_A | UPC_E | EAN_13 | EAN_8 | CODABAR | CODE_39 | CODE_93 | CODE_128 | ITF | RSS_14 | RSS_EXPANDED,
    UPC_EAN_EXTENSION = 65536,
    MSI = 131072,
    PLESSEY = 262144,
    IMB = 524288,
    PHARMA_CODE = 1048576,
    All = 2097151,
}
