// Stands in for Emgu.CV.CvEnum (Emgu.CV is not served): the enums 033_ImagesCore uses, with OpenCV's values.
namespace Emgu.CV.CvEnum;

public enum Inter
{
    Nearest = 0,
    Linear = 1,
    Cubic = 2,
    Area = 3,
    Lanczos4 = 4,
}

public enum TemplateMatchingType
{
    Sqdiff = 0,
    SqdiffNormed = 1,
    Ccorr = 2,
    CcorrNormed = 3,
    Ccoeff = 4,
    CcoeffNormed = 5,
}
