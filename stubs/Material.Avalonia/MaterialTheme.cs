// Stands for Material.Avalonia's MaterialTheme (package not served): loads Avalonia's Fluent theme, takes the base
// theme and primary colour, and supplies the Material resources and classes the Runner uses (MaterialFlatButton,
// Button.Flat).
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Media;
using Avalonia.Styling;
using Avalonia.Themes.Fluent;
using Material.Colors;
using Material.Styles.Themes.Base;

namespace Material.Styles.Themes.Base
{
    public enum BaseThemeMode { Inherit, Light, Dark }
}

namespace Material.Colors
{
    public enum PrimaryColor { Indigo }

    public enum SecondaryColor { Indigo }
}

namespace Material.Styles.Themes
{
    public class MaterialTheme : Avalonia.Styling.Styles
    {
        private static readonly Dictionary<string, Color> Colors = new() { ["Indigo"] = Color.Parse("#3F51B5") };

        public MaterialTheme()
        {
            var fluent = new FluentTheme();
            Add(fluent);
            var flatButton = new ControlTheme(typeof(Button))
            {
                BasedOn = fluent.TryGetResource(typeof(Button), null, out var buttonTheme) ? buttonTheme as ControlTheme : null,
                Setters =
                {
                    new Setter(TemplatedControl.BackgroundProperty, Brushes.Transparent),
                    new Setter(TemplatedControl.BorderThicknessProperty, new Thickness(0)),
                },
            };
            Resources["MaterialFlatButton"] = flatButton;
            Add(new Style(x => x.OfType<Button>().Class("Flat"))
            {
                Setters =
                {
                    new Setter(TemplatedControl.BackgroundProperty, Brushes.Transparent),
                    new Setter(TemplatedControl.BorderThicknessProperty, new Thickness(0)),
                },
            });
        }

        public BaseThemeMode BaseTheme
        {
            get => field;
            set
            {
                field = value;
                if (Application.Current is { } app)
                    app.RequestedThemeVariant = value switch
                    {
                        BaseThemeMode.Light => ThemeVariant.Light,
                        BaseThemeMode.Dark => ThemeVariant.Dark,
                        _ => ThemeVariant.Default,
                    };
            }
        }

        /// <summary>The accent colour the Fluent controls draw with.</summary>
        public PrimaryColor PrimaryColor
        {
            get => field;
            set
            {
                field = value;
                Resources["SystemAccentColor"] = Colors[value.ToString()];
            }
        }

        public SecondaryColor SecondaryColor { get; set; }
    }
}
