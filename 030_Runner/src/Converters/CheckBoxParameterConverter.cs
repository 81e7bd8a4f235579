/*
 * Converts between a checkbox's boolean state and a parameter value stored as a boolean word
 * wrapped in double quotes.
 */
using System;
using System.Globalization;
using Avalonia.Data.Converters;
using Newtonsoft.Json;

namespace Runner.Converters;

internal class CheckBoxParameterConverter : IValueConverter
{
    /// <summary>
    /// nameof yields the member names True and False, so these constants hold that word with the
    /// surrounding quote characters included.
    /// </summary>
    private const string TrueValueParameter = $"\"{nameof(JsonConvert.True)}\"";
    private const string FalseValueParameter = $"\"{nameof(JsonConvert.False)}\"";
    
    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        if (value is null)
        {
            return false;
        }
        
        // Quotes are trimmed before parsing, so "True" with quotes and a bare true both give true;
        // null or unparsable text falls back to false.
        if (bool.TryParse(value.ToString()?.Trim('\"'), out var isTrue))
        {
            return isTrue;
        }

        return false;
    }

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        var isTrue = value is true;

        if (isTrue)
        {
            return TrueValueParameter;
        }

        return FalseValueParameter;
    }
}
