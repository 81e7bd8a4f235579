// Stands in for Emgu.CV.Structure (Emgu.CV is not served): the colour types 033_ImagesCore uses.
using OpenCvSharp;

namespace Emgu.CV.Structure;

public interface IColor
{
    /// <summary>Number of channels.</summary>
    int Dimension { get; }

    Scalar MCvScalar { get; }
}

public struct Gray : IColor
{
    public Gray(double intensity) => Intensity = intensity;

    public double Intensity { get; set; }

    public int Dimension => 1;

    public Scalar MCvScalar => new(Intensity);
}

public struct Bgr : IColor
{
    public Bgr(double blue, double green, double red) => (Blue, Green, Red) = (blue, green, red);

    public double Blue { get; set; }
    public double Green { get; set; }
    public double Red { get; set; }

    public int Dimension => 3;

    public Scalar MCvScalar => new(Blue, Green, Red);
}
