/*
 * Renders a NuGet version range as text in parentheses, and only inclusive bounds are written.
 */
using NuGet.Versioning;
using System;
using System.Globalization;
using System.Text;
using System.Windows.Data;

namespace Studio.Converters {
    [ValueConversion(typeof(VersionRange), typeof(string))]
    public class VersionRangeToStringConverter : IValueConverter {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            var str = new StringBuilder();

            // A value that is not a VersionRange makes the cast throw.
            var range = ((VersionRange)value).ToNonSnapshotRange();
            if (range is not null) {
                if (range.IsMinInclusive) {
                    str.Append(">= ");
                    str.Append(range.MinVersion.ToNormalizedString());
                }
                // With an inclusive minimum of 1.0 and an inclusive maximum of 2.0 the result is
                // "(>= 1.0.0 && <= 2.0.0)"; with only the maximum inclusive it is "(<= 2.0.0)",
                // without the "&&".
                if (range.IsMaxInclusive) {
                    if (range.IsMinInclusive) {
                        str.Append(" && ");
                    }
                    str.Append("<= ");
                    str.Append(range.MaxVersion.ToNormalizedString());
                }
            }
            // When neither bound is inclusive, or the range is null, the result is "()".
            return $"({str})";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            throw new NotSupportedException();
        }
    }
}
