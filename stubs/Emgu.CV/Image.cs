// Stands in for Emgu.CV.Image<TColor, TDepth> (Emgu.CV is not served): the members 033_ImagesCore calls,
// each handed on to an OpenCvSharp Mat.
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;
using OpenCvSharp;
using DPoint = System.Drawing.Point;
using DRectangle = System.Drawing.Rectangle;

namespace Emgu.CV;

public class Image<TColor, TDepth> : IDisposable
    where TColor : struct, IColor
    where TDepth : new()
{
    internal Mat Mat { get; }

    internal Image(Mat mat) => Mat = mat;

    internal static MatType Type => MatType.MakeType(Depth, default(TColor).Dimension);

    private static int Depth => typeof(TDepth) == typeof(float) ? MatType.CV_32F
        : typeof(TDepth) == typeof(byte) ? MatType.CV_8U
        : throw new NotSupportedException(typeof(TDepth).Name);

    public int Cols => Mat.Cols;
    public int Rows => Mat.Rows;
    public int Width => Mat.Cols;
    public int Height => Mat.Rows;

    /// <summary>Like Emgu, the new size is the old one times <paramref name="scale"/>, truncated.</summary>
    public Image<TColor, TDepth> Resize(double scale, Inter interpolationType)
    {
        var dst = new Mat();
        Cv2.Resize(Mat, dst, new Size((int)(Width * scale), (int)(Height * scale)), 0, 0, (InterpolationFlags)interpolationType);
        return new(dst);
    }

    public Image<Gray, float> MatchTemplate(Image<TColor, TDepth> template, TemplateMatchingType method)
    {
        var dst = new Mat();
        Cv2.MatchTemplate(Mat, template.Mat, dst, (TemplateMatchModes)method);
        return new(dst);
    }

    /// <summary>Minimum and maximum values and their locations, one entry per channel.</summary>
    public void MinMax(out double[] minValues, out double[] maxValues, out DPoint[] minLocations, out DPoint[] maxLocations)
    {
        Mat[] channels = Cv2.Split(Mat);
        minValues = new double[channels.Length];
        maxValues = new double[channels.Length];
        minLocations = new DPoint[channels.Length];
        maxLocations = new DPoint[channels.Length];
        for (int i = 0; i < channels.Length; i++)
        {
            using (channels[i])
            {
                Cv2.MinMaxLoc(channels[i], out minValues[i], out maxValues[i], out Point minLoc, out Point maxLoc);
                minLocations[i] = new DPoint(minLoc.X, minLoc.Y);
                maxLocations[i] = new DPoint(maxLoc.X, maxLoc.Y);
            }
        }
    }

    public Image<TOtherColor, TOtherDepth> Convert<TOtherColor, TOtherDepth>()
        where TOtherColor : struct, IColor
        where TOtherDepth : new()
    {
        int from = default(TColor).Dimension, to = default(TOtherColor).Dimension;
        var colored = new Mat();
        if (from == to)
            Mat.CopyTo(colored);
        else if (from == 3 && to == 1)
            Cv2.CvtColor(Mat, colored, ColorConversionCodes.BGR2GRAY);
        else if (from == 1 && to == 3)
            Cv2.CvtColor(Mat, colored, ColorConversionCodes.GRAY2BGR);
        else
            throw new NotSupportedException($"{typeof(TColor).Name} -> {typeof(TOtherColor).Name}");

        var dst = new Mat();
        colored.ConvertTo(dst, Image<TOtherColor, TOtherDepth>.Type);
        colored.Dispose();
        return new(dst);
    }

    /// <summary>A copy of the <paramref name="roi"/> part.</summary>
    public Image<TColor, TDepth> Copy(DRectangle roi)
    {
        using var part = new Mat(Mat, new Rect(roi.X, roi.Y, roi.Width, roi.Height));
        return new(part.Clone());
    }

    public void Draw(DRectangle rect, TColor color, int thickness)
        => Cv2.Rectangle(Mat, new Rect(rect.X, rect.Y, rect.Width, rect.Height), color.MCvScalar, thickness);

    public void Dispose() => Mat.Dispose();
}
