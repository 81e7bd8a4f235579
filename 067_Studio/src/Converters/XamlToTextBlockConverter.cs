/*
 * Builds a TextBlock from a step's representation. The representation is a XAML fragment in which
 * "[PropertyName]" marks where a property goes. GetXamlForStep swaps each marker for a hyperlink,
 * or for an icon plus a hyperlink, tagged with the property name. Newlines then become LineBreak
 * elements, and the fragment is wrapped in a TextBlock element and parsed. Each tagged inline
 * finally gets its matching property value as DataContext, while the TextBlock itself gets the
 * step.
 */
using VALVINOR.Logic;
using Studio.Settings;
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Markup;

namespace Studio.Converters {
    public class XamlToTextBlockConverter : IMultiValueConverter {
        private const string hyperlinkTmp = @"<Hyperlink Tag=""{0}""><Run/></Hyperlink>";
        /// <summary>
        /// The icon container and the hyperlink carry the same tag, so Convert gives both the same
        /// property value.
        /// </summary>
        private const string xPathHyperlinkTmp = @"<InlineUIContainer Tag=""{0}""><Canvas Width=""25"" Height=""20""><Path Fill=""#FF5A99FA""><Path.Data><PathGeometry Figures=""M6.85986 7.29596V16.0206H22.2428V7.29596H19.4876L17.1917 5H11.911L9.61501 7.29596H6.85986ZM14.6661 14.1838C16.4413 14.1838 17.8804 12.7447 17.8804 10.9694C17.8804 9.19421 16.4413 7.7551 14.6661 7.7551C12.8908 7.7551 11.4517 9.19421 11.4517 10.9694C11.4517 12.7447 12.8908 14.1838 14.6661 14.1838Z"" FillRule=""EvenOdd""/></Path.Data></Path><Path Stroke=""#FF5A99FA"" StrokeDashArray=""2 1""><Path.Data><PathGeometry Figures=""M5.75679 14.7453H1V1H20.9932V5.82222"" FillRule=""NonZero""/></Path.Data></Path></Canvas></InlineUIContainer><Hyperlink Tag=""{0}""><Run/></Hyperlink>";

        /// <summary>
        /// This is rebuilt on every access, so a change to the display mode affects the next
        /// conversion. In single-line mode the height is capped at 20.
        /// </summary>
        private string textBlockFormat {
            get {
                return @"<TextBlock xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation""" +
                    (ApplicationSettings.Default.StringsDisplayMode == StringsDisplayMode.SingleLine ? " MaxHeight=\"20\"" : "") + ">{0}</TextBlock>";
            }
        }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture) {
            // Only the second binding value is used, and it must be a step; any other shape
            // returns DoNothing.
            if (values.Length == 2 && values[1] is AbstractStep step) {
                var xaml = step.Representation;
                if (xaml is null) {
                    return Binding.DoNothing;
                }
                xaml = GetXamlForStep(step, xaml);
                // This replacement runs after marker substitution, so only newlines from the
                // representation itself are turned into line breaks.
                xaml = xaml.Replace("\n", "<LineBreak/>");

                var textBlock = (TextBlock)XamlReader.Parse(string.Format(this.textBlockFormat, xaml));
                textBlock.DataContext = step;

                // Only top-level inlines are scanned. Each tag came from a property name, so a
                // matching value is expected; First throws if none exists.
                foreach (var item in textBlock.Inlines.Where(x => x is InlineUIContainer or Hyperlink)) {
                    item.DataContext = step.PropertyValues.First(x => x.PropertyName == item.Tag.ToString()!);
                }
                return textBlock;
            }

            return Binding.DoNothing;
        }

        /// <summary>
        /// A property with its own screenshot, or with an XPath screenshot, gets the icon form; any
        /// other property gets a plain hyperlink. For example, "Type [Text]" becomes "Type "
        /// followed by a hyperlink tagged "Text". Markers that match no property stay as literal
        /// text.
        /// </summary>
        private static string GetXamlForStep(AbstractStep step, string xaml) {
            foreach (var propertyValue in step.PropertyValues) {
                if (string.IsNullOrEmpty(propertyValue.ScreenShotBase64)) {
                    if (propertyValue.XPathSettings is not null && !string.IsNullOrEmpty(propertyValue.XPathSettings.ScreenShotBase64)) {
                        xaml = xaml.Replace("[" + propertyValue.PropertyName + "]", string.Format(xPathHyperlinkTmp, propertyValue.PropertyName));
                    } else {
                        xaml = xaml.Replace("[" + propertyValue.PropertyName + "]", string.Format(hyperlinkTmp, propertyValue.PropertyName));
                    }
                } else {
                    xaml = xaml.Replace("[" + propertyValue.PropertyName + "]", string.Format(xPathHyperlinkTmp, propertyValue.PropertyName));
                }
            }
            return xaml;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) {
            throw new NotSupportedException();
        }
    }
}
