/*
 * WPF binding converters for code actions: one turns a code action into its nested actions, the
 * other into an image of its glyph. Each returns itself from ProvideValue, so XAML can use it
 * inline as a markup extension without a resource entry. Both are one-way, and ConvertBack always
 * throws.
 */
using Microsoft.CodeAnalysis.CodeActions;
using RoslynPad.Roslyn;
using RoslynPad.Roslyn.CodeActions;
using RoslynPad.Editor;
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace Studio.Converters.RoslynPad;

internal sealed class CodeActionsConverter : MarkupExtension, IValueConverter {
    public override object ProvideValue(IServiceProvider serviceProvider) => this;

    /// <summary>
    /// The direct cast throws InvalidCastException when the bound value is not a CodeAction.
    /// </summary>
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => ((CodeAction)value).GetCodeActions();

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
}

internal sealed class CodeActionToGlyphConverter : MarkupExtension, IValueConverter {
    public override object ProvideValue(IServiceProvider serviceProvider) => this;

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => ((CodeAction)value).GetGlyph().ToImageSource();

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
}
