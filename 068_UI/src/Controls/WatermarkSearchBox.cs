/*
 * Extends the toolkit watermark text box with generated component initialization and a click
 * handler that clears its text.
 */
using System.Windows;
using Xceed.Wpf.Toolkit;

namespace UI.Controls;

public partial class WatermarkSearchBox : WatermarkTextBox
{
    public WatermarkSearchBox()
    {
        InitializeComponent();
    }

    private void ButtonClear_Click(object sender, RoutedEventArgs e)
    {
        Clear();
    }
}
