/*
 * Finds the nearest ancestor of a type by walking Parent links, skipping the source itself, and
 * finds the first descendant of a type by depth-first search of visual children.
 */
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.VisualTree;

namespace Runner.Extensions;

public static class VisualTreeExtensions
{
    public static T? GetParent<T>(object? source) where T : Control
    {
        if (source is not Control { Parent: not null } control)
        {
            return null;
        }

        if (control.Parent is T search)
        {
            return search;
        }

        return GetParent<T>(control.Parent);
    }

    public static T? GetChild<T>(this IAvaloniaList<Avalonia.Visual> childs) where T : Control
    {
        T? searchedControl = null;

        // The search is preorder: a child's subtree is searched before later siblings, a matching
        // child is not descended into, and later matches never replace the first.
        foreach (var child in childs)
        {
            if (child is T control)
            {
                searchedControl ??= control;
            }
            else 
            {
                if (searchedControl is null)
                    searchedControl = GetChild<T>(new AvaloniaList<Avalonia.Visual>(child.GetVisualChildren()));
            }
        }

        return searchedControl;
    }
}
