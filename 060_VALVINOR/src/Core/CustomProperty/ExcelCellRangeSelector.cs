/*
 * Serializable wrapper around a cell-range string that converts to and from string, both
 * implicitly and through its TypeConverter. The converter builds a new selector from string input
 * and passes every other source type to the base TypeConverter. ToString wraps the value in double
 * quotes, while the implicit conversion returns the raw text.
 */
using System;
using System.ComponentModel;
using System.Globalization;

using VALVINOR.Core;

namespace VALVINOR.Core.CustomProperty
{
    [Serializable, TypeConverter(typeof(ExcelCellRangeSelectorConverter))]
    public sealed class ExcelCellRangeSelector
    {
        readonly string _value;

        
        public ExcelCellRangeSelector(string value)
        {
            _value = value;
        }

        public static implicit operator string(ExcelCellRangeSelector selector)
        {
            // The selector is dereferenced directly, so converting a null selector to string
            // throws a NullReferenceException.
            return selector._value;
        }

        public static implicit operator ExcelCellRangeSelector(string value)
        {
            return new ExcelCellRangeSelector(value);
        }
        
        public override string ToString()
        {
            // The quotes are added only here: a value abc prints as "abc", and a null value prints
            // as a bare pair of quotes.
            return $"\"{_value}\"";
        }
    }

    public sealed class ExcelCellRangeSelectorConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string str)
            { 
                return new ExcelCellRangeSelector(str);
            }

            return base.ConvertFrom(context, culture, value);
        }
    }

}
