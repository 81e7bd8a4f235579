using System.Drawing;
using Images.Core.Helpers;

namespace Images.Core;

/// <summary>
/// Template search: where <c>target</c> shows in <c>source</c>, in source pixels.
/// </summary>
public interface IImageMatcher
{
    IEnumerable<Rectangle> GetMatchingAreas(Picture source, Picture target, ImageMatchOptions options);
}

/// <param name="Accuracy">Lowest match score, 0..1.</param>
/// <param name="FastSearch">Try downscaled copies first on large pictures.</param>
/// <param name="ScaledSearch">When nothing matches, try the source at 0.5..2.0 scale.</param>
/// <param name="FragmentedSearch">Scaled search looks at parts of the source.</param>
/// <param name="MaxMatches">At most this many matches.</param>
public sealed record ImageMatchOptions(double Accuracy, bool FastSearch, bool ScaledSearch, bool FragmentedSearch, int MaxMatches);

/// <summary>
/// The matcher of <see cref="PictureOperations"/> (OpenCV template matching on GDI+ bitmaps).
/// </summary>
public sealed class ImageMatcher : IImageMatcher
{
    public IEnumerable<Rectangle> GetMatchingAreas(Picture source, Picture target, ImageMatchOptions options)
    {
        using var sourceBitmap = ToBitmap(source);
        using var targetBitmap = ToBitmap(target);
        using var helper = new PictureHelper(sourceBitmap);
        return helper.FindAll(targetBitmap, options.Accuracy, options.MaxMatches, options.FastSearch, options.ScaledSearch, options.FragmentedSearch);
    }

    /// <summary>
    /// A copy of the picture's bitmap, decoded from its bytes when it has them (screenshots on X11,
    /// pictures stored in scripts).
    /// </summary>
    private static Bitmap ToBitmap(Picture picture)
        => picture.RawImageData is { } bytes ? new Bitmap(new MemoryStream(bytes)) : new Bitmap(picture.Bitmap);
}
