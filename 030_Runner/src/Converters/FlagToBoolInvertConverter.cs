/*
 * Binding converter that is true when the bound ScriptParameterType lacks any bit of the
 * parameter's flags, and false for null input.
 */
using System;
using System.Globalization;
using Avalonia.Data.Converters;
using VALVINOR.Enums;

namespace Runner.Converters;

public class FlagToBoolInvertConverter : IValueConverter
{
    public object Convert(object? value, Type? targetType, object? parameter, CultureInfo culture)
    {
        if (value is null || parameter is null)
        {
            return false;
        }

        var valueEnum = (ScriptParameterType)value;
        var parameterEnum = (ScriptParameterType)parameter;

        // HasFlag needs every bit of the parameter, so value A|B with parameter A gives false,
        // value B with parameter A gives true, and a zero parameter always gives false.
        return !valueEnum.HasFlag(parameterEnum);
    }

    public object ConvertBack(object? value, Type? targetType, object? parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
