/*
 * Holds the target rendering DPI, 72 by default, and rejects zero or negative values with
 * ArgumentOutOfRangeException.
 */
namespace Activities.PDF.Core;

public sealed class ImageRenderOptions
{
    private int _targetDpi = 72;
    public int TargetDpi
    {
        get => _targetDpi;
        set
        {
            if (value <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(value));
            }

            _targetDpi = value;
        }
    }
}
