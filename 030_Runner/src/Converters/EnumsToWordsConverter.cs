/*
 * Gives the localized label for an existing-project action type; only Error has a label, and every
 * other value yields an empty string.
 */
using Avalonia.Data.Converters;
using Runner.Core.Settings;
using Runner.LocalizationUI;

namespace Runner.Converters;

internal class EnumsToWordsConverter
{
    internal static string GetProjectReplacementName(ExistingProjectActionType type)
    {
        if (type == ExistingProjectActionType.Error)
        {
            return Resources.SettingsWindow_ExistingProjectActionType_Error;
        }

        return string.Empty;
    }
}
