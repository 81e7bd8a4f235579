using System;
using Avalonia;
using Avalonia.Animation;
using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Styling;

namespace Runner.Views;

/// <summary>
/// The coloured band along the top of a dialog window. With DoAnimation it pulses gently while shown.
/// </summary>
public class AnimatedTitleBar : Border
{
    public static readonly StyledProperty<bool> DoAnimationProperty =
        AvaloniaProperty.Register<AnimatedTitleBar, bool>(nameof(DoAnimation));

    private static readonly Animation Pulse = new()
    {
        Duration = TimeSpan.FromSeconds(2),
        IterationCount = IterationCount.Infinite,
        PlaybackDirection = PlaybackDirection.Alternate,
        Children =
        {
            new KeyFrame { Cue = new Cue(0d), Setters = { new Setter(OpacityProperty, 1d) } },
            new KeyFrame { Cue = new Cue(1d), Setters = { new Setter(OpacityProperty, 0.7d) } },
        },
    };

    private System.Threading.CancellationTokenSource? _pulsing;

    public AnimatedTitleBar()
    {
        Height = 48;
        VerticalAlignment = VerticalAlignment.Top;
        this[!BackgroundProperty] = this.GetResourceObservable("MainBlueColor").ToBinding();
    }

    public bool DoAnimation
    {
        get => GetValue(DoAnimationProperty);
        set => SetValue(DoAnimationProperty, value);
    }

    protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
    {
        base.OnPropertyChanged(change);
        if (change.Property == DoAnimationProperty)
        {
            _pulsing?.Cancel();
            _pulsing = null;
            if (DoAnimation)
            {
                _pulsing = new();
                Pulse.RunAsync(this, _pulsing.Token);
            }
        }
    }
}
