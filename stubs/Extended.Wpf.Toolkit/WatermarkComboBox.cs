// Stands in for the toolkit's WatermarkComboBox, in the namespace Studio's XAML maps it from
// (clr-namespace:System.Windows.Controls;assembly=DotNetProjects.Wpf.Extended.Toolkit): a ComboBox with a watermark.
namespace System.Windows.Controls
{
    public class WatermarkComboBox : ComboBox
    {
        public static readonly DependencyProperty WatermarkProperty =
            DependencyProperty.Register(nameof(Watermark), typeof(object), typeof(WatermarkComboBox), new UIPropertyMetadata(null));

        public object Watermark
        {
            get => GetValue(WatermarkProperty);
            set => SetValue(WatermarkProperty, value);
        }
    }
}
