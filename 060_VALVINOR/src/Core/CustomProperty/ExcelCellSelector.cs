/*
 * Serializable wrapper around a single-cell string that converts to and from string, both
 * implicitly and through its TypeConverter. The converter builds a selector from string input and
 * leaves other source types to the base class. ToString quotes the value, while the implicit
 * string conversion gives it unquoted.
 */
using System;
using System.ComponentModel;
using System.Globalization;

using VALVINOR.Core;

namespace VALVINOR.Core.CustomProperty
{
    [Serializable, TypeConverter(typeof(ExcelCellSelectorConverter))]
    public sealed class ExcelCellSelector
    {
        readonly string _value;

        
        public ExcelCellSelector(string value)
        {
            _value = value;
        }

        public static implicit operator string(ExcelCellSelector selector)
        {
            // The selector is dereferenced directly, so converting a null selector to string
            // throws a NullReferenceException.
            return selector._value;
        }

        public static implicit operator ExcelCellSelector(string value)
        {
            return new ExcelCellSelector(value);
        }
        
        public override string ToString()
        {
            // The value abc prints as "abc"; a null value prints as an empty pair of quotes.
            return $"\"{_value}\"";
        }
    }

    public sealed class ExcelCellSelectorConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string str)
            { 
                return new ExcelCellSelector(str);
            }

            return base.ConvertFrom(context, culture, value);
        }
    }

}
