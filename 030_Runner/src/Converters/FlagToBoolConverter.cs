/*
 * Binding converter that is true only when the bound ScriptParameterType equals the one passed as
 * the converter parameter, and false for null input.
 */
using System;
using System.Globalization;
using Avalonia.Data.Converters;
using VALVINOR.Enums;

namespace Runner.Converters;

public class FlagToBoolConverter : IValueConverter
{
    public object Convert(object? value, Type? targetType, object? parameter, CultureInfo culture)
    {
        if (value is null || parameter is null)
        {
            return false;
        }

        var valueEnum = (ScriptParameterType) value;
        var parameterEnum = (ScriptParameterType) parameter;

        // This is plain equality, not a flag test, so a combined flag value matches only the
        // identical combination.
        return valueEnum == parameterEnum;
    }

    public object ConvertBack(object? value, Type? targetType, object? parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
