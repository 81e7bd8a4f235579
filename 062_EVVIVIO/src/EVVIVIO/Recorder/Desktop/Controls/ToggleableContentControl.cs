using Avalonia;
using Avalonia.Controls;

namespace EVVIVIO.Recorder.Desktop.Controls;

/// <summary>
/// Shows PrimaryContent, or SecondaryContent while IsSecondaryContentActive is set.
/// </summary>
public class ToggleableContentControl : ContentControl
{
    public static readonly StyledProperty<object?> PrimaryContentProperty =
        AvaloniaProperty.Register<ToggleableContentControl, object?>(nameof(PrimaryContent));

    public static readonly StyledProperty<object?> SecondaryContentProperty =
        AvaloniaProperty.Register<ToggleableContentControl, object?>(nameof(SecondaryContent));

    public static readonly StyledProperty<bool> IsSecondaryContentActiveProperty =
        AvaloniaProperty.Register<ToggleableContentControl, bool>(nameof(IsSecondaryContentActive));

    public object? PrimaryContent
    {
        get => GetValue(PrimaryContentProperty);
        set => SetValue(PrimaryContentProperty, value);
    }

    public object? SecondaryContent
    {
        get => GetValue(SecondaryContentProperty);
        set => SetValue(SecondaryContentProperty, value);
    }

    public bool IsSecondaryContentActive
    {
        get => GetValue(IsSecondaryContentActiveProperty);
        set => SetValue(IsSecondaryContentActiveProperty, value);
    }

    protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
    {
        base.OnPropertyChanged(change);
        if (change.Property == PrimaryContentProperty || change.Property == SecondaryContentProperty || change.Property == IsSecondaryContentActiveProperty)
            Content = IsSecondaryContentActive ? SecondaryContent : PrimaryContent;
    }
}
