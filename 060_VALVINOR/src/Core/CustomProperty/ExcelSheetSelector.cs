/*
 * Serializable wrapper around a sheet string that converts to and from string, both implicitly and
 * through its TypeConverter. Unlike the cell selectors, its string conversion accepts null. The
 * converter builds a selector from string input and leaves other source types to the base class.
 * ToString quotes the raw value.
 */
using System;
using System.ComponentModel;
using System.Globalization;

using VALVINOR.Core;

namespace VALVINOR.Core.CustomProperty
{
    [Serializable, TypeConverter(typeof(ExcelSheetSelectorConverter))]
    public sealed class ExcelSheetSelector
    {
        readonly string _value;

        public ExcelSheetSelector(string value)
        {
            _value = value;
        }

        public static implicit operator string(ExcelSheetSelector selector)
        {
            // A null selector, a null value and an empty value all give string.Empty, so this
            // conversion never returns null.
            return !string.IsNullOrEmpty(selector?._value) ? selector._value : string.Empty;
        }

        public static implicit operator ExcelSheetSelector(string value)
        {
            return new ExcelSheetSelector(value);
        }

        public override string ToString()
        {
            // Quoting uses the raw field, so a null value prints as an empty pair of quotes, not
            // as the empty string the implicit conversion gives.
            return $"\"{_value}\"";
        }
    }

    public sealed class ExcelSheetSelectorConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string str)
            { 
                return new ExcelSheetSelector(str);
            }

            return base.ConvertFrom(context, culture, value);
        }
    }

}
