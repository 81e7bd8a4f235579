/*
 * Image kinds; default(ImageKind) is Unknown because Unknown holds the value 0.
 */
namespace VALVINOR.Enums
{
    public enum ImageKind
    {
        Unknown,

        Bitmap,

        Svg
    }
}
