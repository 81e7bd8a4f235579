/*
 * Wraps one Language for the language list. It rejects any integer cast to the enum that is not a
 * named member.
 */
using MiraLia.Settings;
using ReactiveUI;

namespace MiraLia.ViewModels;

public sealed class LanguageViewModel : ReactiveObject
{
    public LanguageViewModel(Language language)
    {
        if (!Enum.IsDefined(language))
        {
            throw new ArgumentOutOfRangeException(nameof(language), language, message: null);
        }

        Language = language;
    }

    public Language Language { get; }
}
