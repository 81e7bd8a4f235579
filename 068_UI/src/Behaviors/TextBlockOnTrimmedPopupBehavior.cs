/*
 * Opens a Popup when the pointer enters a TextBlock whose IsTrimmed call reports true, and closes
 * it after the pointer leaves either the text or the popup. Closing waits half a second and then
 * checks the popup, so the pointer can cross from the text into the popup without it closing.
 */
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;

namespace UI.Behaviors;

public sealed class TextBlockOnTrimmedPopupBehavior : Behavior<TextBlock>
{
    public static readonly DependencyProperty PopupProperty =
        DependencyProperty.Register(nameof(Popup), typeof(Popup), typeof(TextBlockOnTrimmedPopupBehavior),
            new PropertyMetadata(null, Popup_PropertyChanged));

    public Popup Popup
    {
        get => (Popup)GetValue(PopupProperty);
        set => SetValue(PopupProperty, value);
    }

    protected override void OnAttached()
    {
        base.OnAttached();
        AssociatedObject.MouseEnter += AssociatedObject_MouseEnter;
        AssociatedObject.MouseLeave += AssociatedObject_MouseLeave;
    }

    protected override void OnDetaching()
    {
        base.OnDetaching();
        AssociatedObject.MouseEnter -= AssociatedObject_MouseEnter;
        AssociatedObject.MouseLeave -= AssociatedObject_MouseLeave;
    }

    private static void Popup_PropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var textBlockOnTrimmedPopupBehavior = (TextBlockOnTrimmedPopupBehavior)d;
        // Hooks the popup set as the new value, so leaving it also starts the delayed close.
        textBlockOnTrimmedPopupBehavior.Popup.MouseLeave += textBlockOnTrimmedPopupBehavior.Popup_MouseLeave;
    }

    private void AssociatedObject_MouseEnter(object sender, MouseEventArgs e)
    {
        if (Popup is not null && AssociatedObject.IsTrimmed())
        {
            Popup.IsOpen = true;
        }
    }

    private async void AssociatedObject_MouseLeave(object sender, MouseEventArgs e)
    {
        await ClosePopupAsync();
    }

    private async void Popup_MouseLeave(object sender, MouseEventArgs e)
    {
        await ClosePopupAsync();
    }

    private async Task ClosePopupAsync()
    {
        await Task.Delay(500);

        // Re-reads Popup after the delay, since it may have been replaced or cleared meanwhile.
        // The popup stays open while the pointer is over it.
        if (Popup is not null && Popup.IsMouseOver is false)
        {
            Popup.IsOpen = false;
        }
    }
}
