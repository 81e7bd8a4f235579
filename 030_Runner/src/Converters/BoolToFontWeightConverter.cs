/*
 * Maps a bold flag and an optional runner-contact flag to a font weight: bold wins over semi-bold,
 * and neither flag gives normal weight.
 */
using Avalonia;
using Avalonia.Data.Converters;
using Avalonia.Media;

namespace Runner.Converters;

public static class BoolToFontWeightConverter
{
    public static FontWeight BoolConvertToFontWeight(bool isBold, bool isRunnerContact = false)
    {
        if (isBold)
        {
            return FontWeight.Bold;
        }

        if (isRunnerContact)
        {
            return FontWeight.SemiBold;
        }

        return FontWeight.Normal;
    }
}
