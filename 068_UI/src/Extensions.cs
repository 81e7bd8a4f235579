using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace UI;

/// <summary>
/// Visual-tree lookups shared by the controls.
/// </summary>
public static partial class Extensions
{
    /// <summary>
    /// The nearest ancestor of type T in the visual tree, or null.
    /// </summary>
    public static T? FindVisualAncestor<T>(this DependencyObject obj) where T : DependencyObject
    {
        var parent = obj is Visual ? VisualTreeHelper.GetParent(obj) : LogicalTreeHelper.GetParent(obj);
        while (parent is not null and not T)
        {
            parent = parent is Visual ? VisualTreeHelper.GetParent(parent) : LogicalTreeHelper.GetParent(parent);
        }

        return (T?)parent;
    }

    /// <summary>
    /// The first descendant of type T, depth first, or null.
    /// </summary>
    public static T? FindVisualChild<T>(this DependencyObject obj) where T : DependencyObject
    {
        for (var i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
        {
            var child = VisualTreeHelper.GetChild(obj, i);
            if (child is T found)
            {
                return found;
            }

            if (child.FindVisualChild<T>() is { } descendant)
            {
                return descendant;
            }
        }

        return null;
    }

    public static Window GetWindow(this DependencyObject obj) => Window.GetWindow(obj);

    /// <summary>
    /// Whether the text block's text is wider than the room it has, so it is cut off.
    /// </summary>
    public static bool IsTrimmed(this TextBlock textBlock)
    {
        var typeface = new Typeface(textBlock.FontFamily, textBlock.FontStyle, textBlock.FontWeight, textBlock.FontStretch);
        var formattedText = new FormattedText(textBlock.Text ?? string.Empty, CultureInfo.CurrentCulture, textBlock.FlowDirection,
            typeface, textBlock.FontSize, textBlock.Foreground, VisualTreeHelper.GetDpi(textBlock).PixelsPerDip);

        return formattedText.Width > textBlock.ActualWidth - textBlock.Padding.Left - textBlock.Padding.Right;
    }
}
