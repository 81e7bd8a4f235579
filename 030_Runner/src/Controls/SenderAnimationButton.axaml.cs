/*
 * Loads the control's XAML markup, then fills three Canvas fields by looking up their names in the
 * control's name scope.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Runner.Controls;

public class SenderAnimationButton : UserControl
{
    internal Canvas? sendButtonfigure1;
    internal Canvas? sendButtonfigure2;
    internal Canvas? sendButtonfigure3;

    public SenderAnimationButton()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Passing false skips loading the markup, but the Canvas lookups still run and leave a field
    /// null when no name scope or matching element exists.
    /// </summary>
    public void InitializeComponent(bool loadXaml = true)
    {
        if (loadXaml)
        {
            AvaloniaXamlLoader.Load(this);
        }

        sendButtonfigure1 = this.FindNameScope()?.Find<Canvas>("sendButtonfigure1");
        sendButtonfigure2 = this.FindNameScope()?.Find<Canvas>("sendButtonfigure2");
        sendButtonfigure3 = this.FindNameScope()?.Find<Canvas>("sendButtonfigure3");
    }
}
