// Stands for Material.Avalonia's TextFieldAssist (package not served): the field label. Fluent has no floating label,
// so a TextBox shows it as its watermark and any other control as its tooltip.
using Avalonia;
using Avalonia.Controls;

namespace Material.Styles.Assists
{
    public static class TextFieldAssist
    {
        public static readonly AttachedProperty<string?> LabelProperty =
            AvaloniaProperty.RegisterAttached<Control, string?>("Label", typeof(TextFieldAssist));

        static TextFieldAssist()
        {
            LabelProperty.Changed.AddClassHandler<Control>((control, e) =>
            {
                if (control is TextBox textBox)
                    textBox.Watermark = e.NewValue as string;
                else
                    ToolTip.SetTip(control, e.NewValue);
            });
        }

        public static void SetLabel(Control element, string? value) => element.SetValue(LabelProperty, value);

        public static string? GetLabel(Control element) => element.GetValue(LabelProperty);
    }
}
