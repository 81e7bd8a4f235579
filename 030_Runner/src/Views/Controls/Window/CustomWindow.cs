using System;
using System.Threading;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Media;
using Avalonia.Threading;

namespace Runner.Views.Controls.Window;

public static class CustomWindow
{
    /// <summary>
    /// A blinking bottom border of <paramref name="thickness"/> pixels for <paramref name="control"/>: draws the
    /// user's eye to it (the message-box button when a robot waits for an answer).
    /// </summary>
    public static BottomBorderAnimation DrawBottomBorders(TemplatedControl control, double thickness) => new(thickness);
}

public class BottomBorderAnimation
{
    private static readonly TimeSpan BlinkInterval = TimeSpan.FromMilliseconds(400);
    private readonly double _thickness;
    private TemplatedControl? _control;
    private DispatcherTimer? _timer;
    private Thickness _savedThickness;
    private IBrush? _savedBrush;

    public BottomBorderAnimation(double thickness) => _thickness = thickness;

    /// <summary>Starts blinking; cancelling <paramref name="token"/> stops it like <see cref="Stop"/>.</summary>
    public void Start(TemplatedControl control, CancellationToken token)
    {
        Stop();
        _control = control;
        _savedThickness = control.BorderThickness;
        _savedBrush = control.BorderBrush;
        control.BorderBrush = control.FindResource("MainBlueColor") as IBrush ?? Brushes.RoyalBlue;
        var on = false;
        _timer = new DispatcherTimer { Interval = BlinkInterval };
        _timer.Tick += (_, _) =>
        {
            on = !on;
            control.BorderThickness = on ? new Thickness(0, 0, 0, _thickness) : _savedThickness;
        };
        _timer.Start();
        token.Register(() => Dispatcher.UIThread.Post(Stop));
    }

    /// <summary>Stops blinking and gives the control back its own border.</summary>
    public void Stop()
    {
        if (_timer is null || _control is null)
            return;
        _timer.Stop();
        _timer = null;
        _control.BorderThickness = _savedThickness;
        _control.BorderBrush = _savedBrush;
        _control = null;
    }
}
