namespace Runner
{
    /// <summary>
    /// The group a colour key belongs to: ColorGetter looks a colour up under the group's name followed by the key
    /// (Background + Blackout → "BackgroundBlackout").
    /// </summary>
    internal enum ColorType
    {
        Background,
        Message,
        Text,
        Status,
    }
}

namespace Runner
{
    /// <summary>Colour keys of the background group that more than one view reads.</summary>
    internal static class ColorConstants
    {
        public const string Blackout = "Blackout";
        public const string Transparent = "Transparent";
    }
}
