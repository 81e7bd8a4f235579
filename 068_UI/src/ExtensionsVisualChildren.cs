using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace UI;

/// <summary>
/// Descendant lookups by type and condition (Studio's script tree and project tree).
/// </summary>
public static partial class Extensions
{
    /// <summary>
    /// Every descendant of type T, depth first.
    /// </summary>
    public static IEnumerable<T> FindVisualChildren<T>(this DependencyObject obj) where T : DependencyObject
    {
        for (var i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
        {
            var child = VisualTreeHelper.GetChild(obj, i);
            if (child is T found)
            {
                yield return found;
            }

            foreach (var descendant in child.FindVisualChildren<T>())
            {
                yield return descendant;
            }
        }
    }

    /// <summary>
    /// The first descendant of type T that matches, depth first, or null.
    /// </summary>
    public static T? FindVisualChild<T>(this DependencyObject obj, Func<T, bool> match) where T : DependencyObject
    {
        foreach (var child in obj.FindVisualChildren<T>())
        {
            if (match(child))
            {
                return child;
            }
        }

        return null;
    }
}
