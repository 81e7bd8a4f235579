/*
 * A one-way binding converter that shows each enum value as its name with every "Selenium"
 * substring removed. Non-enum values pass through unchanged, and ConvertBack throws.
 */
using System.Globalization;
using System.Windows.Data;

namespace UI.Converters;

public class PluginNameConverter : IValueConverter
{
    public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        // For example, a member named SeleniumChrome is shown as Chrome.
        return value is System.Enum enumValue ? enumValue.ToString().Replace("Selenium", "") : value;
    }

    public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        throw new System.NotImplementedException();
    }
}
