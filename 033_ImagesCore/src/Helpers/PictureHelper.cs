/*
 * Locates a template image inside a grayscale copy of a source bitmap with Emgu CV template
 * matching, and reads barcodes with ZXing. The constructor builds the grayscale copy once, and
 * FindAll and Find reuse it until Dispose. FindAll runs optional shrunken passes, then a full-size
 * pass, then optional rescaled passes over the whole source or overlapping fragments, using the
 * static MatchTemplate and MinMax helpers. It then maps each peak back to source coordinates and
 * suppresses it so that several matches can be collected.
 */
using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;
using Images.Core.Entities;
using Images.Core.Enums;
using System.Drawing;

namespace Images.Core.Helpers;

internal sealed class PictureHelper : IDisposable
{
    private static Inter _interpolationType = Inter.Linear;
    /// <summary>
    /// Normalized correlation: scores run from -1 to 1, with higher meaning closer, and accuracy is
    /// compared on that scale.
    /// </summary>
    private static TemplateMatchingType _method = TemplateMatchingType.CcoeffNormed;

    /// <summary>
    /// Owned by this instance; null after Dispose.
    /// </summary>
    private Image<Gray, byte>? _source;

    /// <summary>
    /// Reads the top score and its position from the first channel, which is the only channel in
    /// the Gray score maps used here.
    /// </summary>
    internal static void MinMax<TColor>(Image<TColor, float> image, out double maxVal, out Point maxLoc) where TColor : struct, IColor
    {
        image.MinMax(out double[] _, out double[] maxValues, out Point[] _, out Point[] maxLocations);
        maxVal = maxValues.FirstOrDefault();
        maxLoc = maxLocations.FirstOrDefault();
    }

    /// <summary>
    /// Resizes only the source, so a hit means the target appears at 1/scale of its size in the
    /// original. Example: a 400×300 source at 0.5 becomes 200×150, and scale_Rev = targetScale = 2.
    /// Unless the resized source is larger than the target in both directions, the outputs stay 0,
    /// empty and 1.
    /// </summary>
    internal static void MatchTemplate<TColor>(Image<TColor, byte> source, Image<TColor, byte> target, double scale,
        out Size size, out double scale_Rev, out double targetScale, out double maxVal, out Point maxLoc) where TColor : struct, IColor
    {
        int imageW = (int)(source.Cols * scale);
        int imageH = (int)(source.Rows * scale);
        scale_Rev = targetScale = 1;
        size = Size.Empty;
        maxVal = 0;
        maxLoc = Point.Empty;
        if (imageW > target.Cols && imageH > target.Rows)
        {
            using (Image<TColor, byte> resizedSource = source.Resize(scale, _interpolationType))
            {
                using (Image<Gray, float> scoreMap = resizedSource.MatchTemplate(target, _method))
                {
                    // The ratio comes from the actual resized width, so rounding of the resized
                    // size is accounted for.
                    targetScale = scale_Rev = (double)source.Cols / resizedSource.Cols;
                    size = new Size((int)(target.Width * scale_Rev), (int)(target.Height * scale_Rev));
                    MinMax(scoreMap, out maxVal, out maxLoc);
                }
            }
        }
    }

    [System.Runtime.Versioning.SupportedOSPlatform("windows")]
    internal PictureHelper(Bitmap source)
    {
        // Only the grayscale conversion is kept; the Bgr intermediate is disposed, and the caller
        // keeps the Bitmap.
        using (var iSource = source.ToImage<Bgr, byte>())
        {
            _source = iSource.Convert<Gray, byte>();
        }
    }

    [System.Runtime.Versioning.SupportedOSPlatform("windows")]
    internal IList<Rectangle> FindAll(Bitmap target, double accuracy,
        int maxMatches = 127, bool fastSearch = true, bool scaledSearch = true, bool fragmentedSearch = false)
    {
        if (target is null)
        {
            throw new ArgumentException(Properties.Resources.ArgumentException_FindAll_EmptyTarget);
        }

        // For example, a 30×30 target in a 1024×1024 source meets both thresholds.
        bool sizeMeetsOptimizationTerms = target.Width * target.Height >= 900 && (_source.Cols * _source.Rows) >= 1_048_576;
        bool useDownscaledPasses = sizeMeetsOptimizationTerms && fastSearch;
        Image<Gray, float>? result = null;
        // Step 2 gives scales 0.6, then 0.8, then full size; the loop stops once a pass reaches
        // accuracy.
        int startStep = useDownscaledPasses ? 2 : 0;
        double scaleStep = 0.2;
        double scaleR_Rev = 1d;
        double targetScale = 1d;
        Size size = Size.Empty;
        double maxVal = 0;
        Point maxLoc = Point.Empty;
        Point offset = Point.Empty;

        List<Rectangle> list = new();
        try
        {
            using (var grayTarget = target.ToImage<Gray, byte>())
            {
                for (int step = startStep; step >= 0 && maxVal < accuracy; step--)
                {
                    if (step == 0)
                    {
                        result?.Dispose();
                        result = _source.MatchTemplate(grayTarget, _method);
                        size = target.Size;
                        scaleR_Rev = 1d;
                    }
                    else
                    {
                        var scale = 1 - scaleStep * step;
                        using (var iSourceResized = _source.Resize(scale, _interpolationType))
                        {
                            using (var resizedTarget = grayTarget.Resize(scale, _interpolationType))
                            {
                                result?.Dispose();
                                result = iSourceResized.MatchTemplate(resizedTarget, _method);
                                size = new Size(resizedTarget.Width, resizedTarget.Height);
                                // Both images shrink by the same factor, so only positions scale
                                // back and targetScale stays 1; a 2000-pixel-wide source at 0.6 is
                                // 1200 wide, giving 2000/1200 ≈ 1.67.
                                scaleR_Rev = (double)_source.Cols / iSourceResized.Cols;
                            }
                        }
                    }

                    MinMax(result, out maxVal, out maxLoc);
                }

                // Tries the source from 0.5 up to 2 in 0.1 steps against the unscaled target,
                // stopping at the first scale or fragment that reaches accuracy.
                if (maxVal < accuracy & scaledSearch)
                {
                    for (double scale = 0.5; scale <= 2; scale += 0.1)
                    {
                        if (maxVal >= accuracy)
                            break;
                        var subRect = new List<Rectangle>();
                        // Quadrants plus middle vertical and horizontal bands, so a match that
                        // crosses a quadrant seam can still lie inside one fragment.
                        if (fragmentedSearch) /* Фрагменты исходного */
                        {
                            subRect.Add(new Rectangle(0, 0, _source.Width / 2, _source.Height / 2));
                            subRect.Add(new Rectangle(_source.Width / 2, 0, _source.Width / 2, _source.Height / 2));
                            subRect.Add(new Rectangle(0, _source.Height / 2, _source.Width / 2, _source.Height / 2));
                            subRect.Add(new Rectangle(_source.Width / 2, _source.Height / 2, _source.Width / 2, _source.Height / 2));
                            /* Смещёные фрагменты исходного */
                            subRect.Add(new Rectangle(_source.Width / 4, 0, _source.Width / 2, _source.Height));
                            subRect.Add(new Rectangle(0, _source.Height / 4, _source.Width, _source.Height / 2));
                        }
                        else /* Исходный */
                            subRect.Add(new Rectangle(0, 0, _source.Width, _source.Height));

                        foreach (var rect in subRect)
                        {
                            // Matches in a fragment are relative to that fragment; its corner
                            // becomes the offset that is added back when rectangles are built.
                            using (var cropped = _source.Copy(rect))
                            {
                                // These outputs replace the scores from earlier passes.
                                offset = rect.Location;
                                MatchTemplate(cropped, grayTarget, scale, out size, out scaleR_Rev, out targetScale, out maxVal, out maxLoc);
                                if (maxVal >= accuracy)
                                    break;
                            }
                        }
                    }
                }
            }

            while (maxVal >= accuracy)
            {
                if (list.Count >= maxMatches)
                    break;
                var matchRect = new Rectangle(maxLoc, size);
                // Example: maxLoc (50, 20), a ratio of 2 and an offset of (960, 0) give a
                // rectangle at (1060, 40), sized as the target times targetScale.
                Rectangle item = new Rectangle((int)(maxLoc.X * scaleR_Rev) + offset.X, (int)(maxLoc.Y * scaleR_Rev) + offset.Y,
                    (int)(target.Width * targetScale), (int)(target.Height * targetScale));
                // Zeroes a 3-pixel outline starting at the peak, which overwrites the peak so the
                // next MinMax finds another location; collecting stops at maxMatches or when the
                // score falls below accuracy.
                result.Draw(matchRect, new Gray(0d), 3);
                list.Add(item);
                MinMax(result, out maxVal, out maxLoc);
            }
        }
        finally
        {
            result?.Dispose();
        }
        return list;
    }

    [System.Runtime.Versioning.SupportedOSPlatform("windows")]
    internal Rectangle Find(Bitmap target, double accuracy, bool fastSearch = true, bool fragmentedSearch = false)
    {
        if (target is null)
        {
            throw new ArgumentException(Properties.Resources.ArgumentException_FindAll_EmptyTarget);
        }
        // Requests one match with no rescaled passes; an empty list yields default(Rectangle),
        // which equals Rectangle.Empty.
        return FindAll(target, accuracy, 1, fastSearch, false, fragmentedSearch).FirstOrDefault();
    }

    [System.Runtime.Versioning.SupportedOSPlatform("windows")]
    internal List<BarcodeScannerResult> FindAllBarcodes(Bitmap target, BarcodeFormat formats, bool autoRotate, int imageScale)
    {
        // Each defined value whose bits are all set in formats is cast to ZXing's enum by number,
        // so the two enums must share numeric values.
        var possibleFormats = Enum.GetValues(typeof(BarcodeFormat)).Cast<BarcodeFormat>()
             .Where(e => formats.HasFlag(e)).Select(x => (ZXing.BarcodeFormat)x).ToList();

        var reader = new ZXing.Windows.Compatibility.BarcodeReader();
        reader.AutoRotate = autoRotate;
        reader.Options = new ZXing.Common.DecodingOptions
        {
            PossibleFormats = possibleFormats,
            PureBarcode = false,
            TryHarder = true,
            TryInverted = autoRotate
        };

        // The image is read at imageScale percent; result points are mapped back to the original size.
        double scale = imageScale / 100d;
        using var scaled = new Bitmap(target, (int)(target.Width * scale), (int)(target.Height * scale));
        var results = reader.DecodeMultiple(scaled);
        var resultsList = new List<BarcodeScannerResult>();
        if (results != null)
        {
            foreach (var item in results)
            {
                // The top-most result point, then the left-most, represents the barcode; dividing
                // by scale maps it back, so at 50 percent (100, 40) becomes (200, 80).
                var point = item.ResultPoints.OrderBy(p => p.Y).ThenBy(p => p.X).First();
                Point scaledPoint = new Point((int)(point.X / scale), (int)(point.Y / scale));
                resultsList.Add(new BarcodeScannerResult()
                {
                    Text = item.Text,
                    BarcodeFormat = item.BarcodeFormat,
                    Point = scaledPoint
                });
            }
        }

        return resultsList.OrderBy(b => b.Point.Y).ThenBy(b => b.Point.X).ToList();
    }

    public void Dispose()
    {
        // Nulling _source makes a second call a no-op.
        _source?.Dispose();
        _source = null;
    }
}
