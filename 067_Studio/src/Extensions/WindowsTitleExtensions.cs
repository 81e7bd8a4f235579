/*
 * Builds the application's window base title once, from the executing assembly's product version
 * and the process bitness, and caches it; a 64-bit process with version 1.2 gives a title ending
 * "v1.2 (x64)".
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Windows;
using Core.Helpers;

namespace Studio.Extensions;

internal static class WindowsTitleExtensions
{
    private static string? baseTitle;
    public static string BaseTitle
    {
        get
        {
            // The title is computed on first read and reused afterward.
            if (string.IsNullOrEmpty(baseTitle))
            {
                baseTitle = GetBaseTitle();
            }
            
            return baseTitle;
        }
    }

    private static string GetBaseTitle()
    {
        var executingLocation = Assembly.GetExecutingAssembly()?.Location ?? "";
        var version = FileVersionInfo.GetVersionInfo(executingLocation).ProductVersion;
        var bitness = Environment.Is64BitProcess ? "x64" : "x86";
        return $"Orion Studio v{version} ({bitness})";
    }
}
