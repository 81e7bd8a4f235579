using System;
using Avalonia;
using Avalonia.Animation;
using Avalonia.Controls.Shapes;
using Avalonia.Media;
using Avalonia.Styling;

namespace Runner.Controls;

/// <summary>
/// A small busy indicator: a three-quarter ring that turns once a second while it is shown.
/// </summary>
public class DonutSpinner : Arc
{
    private static readonly Animation Spin = new()
    {
        Duration = TimeSpan.FromSeconds(1),
        IterationCount = IterationCount.Infinite,
        Children =
        {
            new KeyFrame { Cue = new Cue(0d), Setters = { new Setter(RotateTransform.AngleProperty, 0d) } },
            new KeyFrame { Cue = new Cue(1d), Setters = { new Setter(RotateTransform.AngleProperty, 360d) } },
        },
    };

    private readonly RotateTransform _rotation = new();
    private System.Threading.CancellationTokenSource? _spinning;

    public DonutSpinner()
    {
        StartAngle = 0;
        SweepAngle = 270;
        StrokeThickness = 2;
        Stroke = Brushes.SteelBlue;
        RenderTransform = _rotation;
    }

    protected override void OnAttachedToVisualTree(VisualTreeAttachmentEventArgs e)
    {
        base.OnAttachedToVisualTree(e);
        _spinning = new();
        Spin.RunAsync(this, _spinning.Token);
    }

    protected override void OnDetachedFromVisualTree(VisualTreeAttachmentEventArgs e)
    {
        _spinning?.Cancel();
        base.OnDetachedFromVisualTree(e);
    }
}
