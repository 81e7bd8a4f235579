/*
 * Displays a Type through its Representation extension; the conversion is one-way.
 */
using VALVINOR;
using VALVINOR.Core.Attributes;
using System;
using System.Globalization;
using System.Windows.Data;

namespace Studio.Converters {
    internal sealed class TypeRepresentationConverter : IValueConverter {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            // Null or any non-Type value leaves the binding target unchanged rather than showing
            // text.
            if (value is not Type v) {
                return Binding.DoNothing;
            }
            return v.Representation();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            throw new NotSupportedException();
        }
    }
}
