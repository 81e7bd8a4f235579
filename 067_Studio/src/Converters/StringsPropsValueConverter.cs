/*
 * Formats a step property's value representation for display. The text is shortened when the
 * settings ask for single-line strings, and a localized placeholder is shown when the text is
 * empty. Values of any other type leave the binding target unchanged, and converting back does
 * nothing.
 */
using VALVINOR.Core.PropertyEditors;
using VALVINOR.Logic;
using VALVINOR.Logic.Interfaces;
using Ookii.Dialogs.Wpf;
using Studio.Settings;
using Studio.Utils;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Studio.Converters {
    public class StringsPropsValueConverter : IValueConverter {
        const int MAX_PROPERTY_STRING_LENGTH = 40;
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            if (value is StepPropertyValue stepPropertyValue) {
                var testValue = stepPropertyValue.ValueRepresentation;
                if (!string.IsNullOrEmpty(testValue)) {
                    // The setting is read on each conversion, so a mode change applies the next
                    // time the binding updates.
                    if (ApplicationSettings.Default.StringsDisplayMode == StringsDisplayMode.SingleLine && testValue.Length > MAX_PROPERTY_STRING_LENGTH) {
                        // A 45-character value becomes its first 37 characters plus "...", which
                        // is 40 characters in all; a value of exactly 40 characters passes through
                        // whole.
                        return testValue.Substring(0, 37) + "...";
                    }
                    return testValue;
                }
                // Used for both null and empty representations.
                return LocalizationUI.UIElements.Script_EmptyTextBlock_Representation;
            }
            return Binding.DoNothing;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            return Binding.DoNothing;
        }

    }
}
