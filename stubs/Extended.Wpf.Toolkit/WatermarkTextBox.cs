// Stands in for Xceed.Wpf.Toolkit.WatermarkTextBox: a TextBox with a watermark its template shows while
// the text is empty.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]

namespace Xceed.Wpf.Toolkit
{
    public class WatermarkTextBox : TextBox
    {
        public static readonly DependencyProperty WatermarkProperty =
            DependencyProperty.Register(nameof(Watermark), typeof(object), typeof(WatermarkTextBox), new UIPropertyMetadata(null));

        public static readonly DependencyProperty WatermarkTemplateProperty =
            DependencyProperty.Register(nameof(WatermarkTemplate), typeof(DataTemplate), typeof(WatermarkTextBox), new UIPropertyMetadata(null));

        public object Watermark
        {
            get => GetValue(WatermarkProperty);
            set => SetValue(WatermarkProperty, value);
        }

        public DataTemplate WatermarkTemplate
        {
            get => (DataTemplate)GetValue(WatermarkTemplateProperty);
            set => SetValue(WatermarkTemplateProperty, value);
        }
    }
}
