/*
 * Extension methods give controls a shimmering "busy" background and later remove it. Each busy
 * control gets a new gradient brush with two transparent stops and one shared static stop. While
 * busy, that stop's offset sweeps 0→1 and back each second, and its color pulses from transparent
 * to white. Because the stop is shared, one pair of animations drives all busy controls. Stopping
 * it on any call halts the shimmer everywhere.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Studio.Views.GPT.Helpers;

static class BusyMaker
{
    /// <summary>
    /// This single stop is added to every brush that MakeBusy builds.
    /// </summary>
    private static GradientStop _gradientStopWhite = new() { Color = Colors.White, Offset = 1 };
    private static DoubleAnimation _offsetAnimation = new()
    {
        From = 0,
        To = 1,
        Duration = TimeSpan.FromSeconds(1),
        AutoReverse = true,
        RepeatBehavior = RepeatBehavior.Forever,
        EasingFunction = new SineEase { EasingMode = EasingMode.EaseInOut }
    };
    private static ColorAnimation _colorAnimation = new()
    {
        From = Color.FromArgb(0, 120, 120, 200),
        To = Color.FromArgb(255, 255, 255, 255),
        Duration = TimeSpan.FromSeconds(0.5),
        AutoReverse = true,
        RepeatBehavior = RepeatBehavior.Forever,
        EasingFunction = new SineEase { EasingMode = EasingMode.EaseInOut }
    };

    private static void MakeBusy(Control[] controls)
    {
        foreach (Control control in controls)
        {
            LinearGradientBrush gradientBrush = new();
            // Both fixed stops have alpha 0, so the only visible color comes from the animated
            // stop.
            gradientBrush.GradientStops.Add(new GradientStop { Color = Color.FromArgb(0, 100, 100, 200), Offset = 0 });
            gradientBrush.GradientStops.Add(new GradientStop { Color = Color.FromArgb(0, 100, 100, 200), Offset = 1 });
            gradientBrush.GradientStops.Add(_gradientStopWhite);
            control.Background = gradientBrush;
        }

        // These start after the brushes are assigned. Each call restarts them on the shared stop.
        _gradientStopWhite.BeginAnimation(GradientStop.OffsetProperty, _offsetAnimation);
        _gradientStopWhite.BeginAnimation(GradientStop.ColorProperty, _colorAnimation);
    }

    private static void MakeNotBusy(Control[] controls)
    {
        // Passing null removes the animation, and the stop returns to its base offset and color.
        _gradientStopWhite.BeginAnimation(GradientStop.OffsetProperty, null);
        _gradientStopWhite.BeginAnimation(GradientStop.ColorProperty, null);
        foreach (Control control in controls)
        {
            // ClearValue, rather than assigning a brush, lets the background fall back to its
            // styled or default value.
            control.ClearValue(Control.BackgroundProperty);
        }
    }

    public static void HandleBusyness(this Control[] controls, bool isBusy)
    {
        if (isBusy)
        {
            MakeBusy(controls);
        }
        else
        {
            MakeNotBusy(controls);
        }
    }

    public static void HandleBusyness(this Control control, bool isBusy)
    {
        // Wraps the single control in an array so both overloads share one path.
        HandleBusyness(new[] { control }, isBusy);
    }
}
