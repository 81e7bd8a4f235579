/*
 * Replaces occurrences of OldValue with NewValue in an existing Word document. The MatchCase and
 * UseWildcards options are passed unchanged to whichever back end runs. Execute checks the file
 * first, then a feature flag chooses between a WordService opened inside the base class's timeout
 * wrapper and the older WordHelper call, whose Application is quit in a finally block. Only the
 * flag-enabled path is bounded by Timeout.
 */
using System.IO;
using System.Runtime.Versioning;
using Activities.Office.Word.Properties;
using VALVINOR.Core.Attributes;
using CodeContractor.FeatureManagement;
using EVVIVIO.FeatureFlags;

namespace Activities.Office.Word;

[LocalizableScreenName(nameof(Resources.ReplaceText_ScreenName), typeof(Resources))]
[LocalizableRepresentation(nameof(Resources.ReplaceText_Representation), typeof(Resources))]
[LocalizableDescription(nameof(Resources.ReplaceText_Description), typeof(Resources))]
[PathIndex(60, 50, 40)]
[SupportedOSPlatform("windows")]
public class ReplaceText : WordActivityBase
{
    [LocalizableScreenName(nameof(Resources.ReplaceText_OldValue_ScreenName), typeof(Resources))]
    [LocalizableDescription(nameof(Resources.ReplaceText_OldValue_Description), typeof(Resources))]
    [IsRequired]
    public string OldValue { get; set; }

    [LocalizableScreenName(nameof(Resources.ReplaceText_NewValue_ScreenName), typeof(Resources))]
    [LocalizableDescription(nameof(Resources.ReplaceText_NewValue_Description), typeof(Resources))]
    [IsRequired]
    public string NewValue { get; set; }

    /// <summary>
    /// Defaults to true, so matching is case-sensitive unless the user clears it.
    /// </summary>
    [LocalizableScreenName(nameof(Resources.ReplaceText_MatchCase_ScreenName), typeof(Resources))]
    [LocalizableDescription(nameof(Resources.ReplaceText_MatchCase_Description), typeof(Resources))]
    [IsRequired]
    public bool MatchCase { get; set; } = true;

    [LocalizableScreenName(nameof(Resources.ReplaceText_UseWildcards_ScreenName), typeof(Resources))]
    [LocalizableDescription(nameof(Resources.ReplaceText_UseWildcards_Description), typeof(Resources))]
    [IsRequired]
    public bool UseWildcards { get; set; }

    public override void Execute(int? optionID)
    {
        var fileInfo = new FileInfo(WordFilePath);
        if (!fileInfo.Exists)
        {
            throw new FileNotFoundException(string.Format(Resources.FileNotFoundException, WordFilePath), WordFilePath);
        }

        // With the flag off, the Timeout value has no effect because OldWordMethod is called
        // directly.
        if (!RpaFeatureManager.IsEnabled(Features.WordServiceNewVersion))
        {
            OldWordMethod(fileInfo);
            return;
        }

        RunWithInnerTimeout(() =>
        {
            var filepath = new VALVINOR.Core.FilePath(fileInfo.FullName);
            // Disposed at the end of the lambda, after the replacement call returns or throws.
            using var word = new WordService(filepath);
            word.OpenWord(false);
            word.ReplaceTextInWordFile(OldValue, NewValue, MatchCase, UseWildcards);
        });
    }

    [Feature(Features.WordServiceNewVersion, false)]
    private void OldWordMethod(FileInfo fileInfo)
    {
        // The Application is obtained outside the try, so if GetApp throws, SafeQuit is not
        // reached.
        var app = WordHelper.GetApp();
        try
        {
            WordHelper.ReplaceTextInWordFile(app, fileInfo.FullName, OldValue, NewValue, MatchCase, UseWildcards);
        }
        finally
        {
            WordHelper.SafeQuit(app);
        }
    }
}
