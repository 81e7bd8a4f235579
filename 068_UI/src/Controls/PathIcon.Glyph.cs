using System.Globalization;
using System.Windows;
using System.Windows.Media;

namespace UI.Controls
{
    /// <summary>
    /// An icon given as the hex code of a Segoe MDL2 Assets glyph (Icon="E7BA"): its outline becomes Data. Theme names
    /// the glyph's weight (Light, Normal, Bold ...).
    /// </summary>
    public sealed partial class PathIcon
    {
        public static readonly DependencyProperty IconProperty = DependencyProperty.Register(nameof(Icon), typeof(string), typeof(PathIcon),
            new FrameworkPropertyMetadata(null, GlyphChanged));

        public static readonly DependencyProperty ThemeProperty = DependencyProperty.Register(nameof(Theme), typeof(string), typeof(PathIcon),
            new FrameworkPropertyMetadata(null, GlyphChanged));

        public string? Icon
        {
            get => (string?)GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }

        public string? Theme
        {
            get => (string?)GetValue(ThemeProperty);
            set => SetValue(ThemeProperty, value);
        }

        private static void GlyphChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var icon = (PathIcon)d;
            if (!int.TryParse(icon.Icon, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var code))
                return;
            var weight = string.IsNullOrEmpty(icon.Theme) ? FontWeights.Normal : (FontWeight)new FontWeightConverter().ConvertFromInvariantString(icon.Theme)!;
            var text = new FormattedText(char.ConvertFromUtf32(code), CultureInfo.InvariantCulture, FlowDirection.LeftToRight,
                new Typeface(new FontFamily("Segoe MDL2 Assets"), FontStyles.Normal, weight, FontStretches.Normal), icon.FontSize, Brushes.Black, 1.0);
            icon.Data = text.BuildGeometry(new Point());
        }
    }
}
