/*
 * Activity that writes Text into a Word file, either replacing its content or appending to it. A
 * missing file is first created empty. A feature flag chooses between the WordHelper route and a
 * WordService run under the base class's timeout wrapper. Either route is given !Rewrite as its
 * append flag.
 */
using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using CodeContractor.FeatureManagement;
using EVVIVIO.FeatureFlags;
using System.IO;
using System.Runtime.Versioning;

namespace Activities.Office.Word;

/// <summary>
/// Запись текста в конец файла или перезапись всего текста файла.
/// </summary>
[LocalizableScreenName(nameof(Activities.Office.Word.Properties.Resources.WriteText_ScreenName), typeof(Activities.Office.Word.Properties.Resources))]
[LocalizableRepresentation(nameof(Activities.Office.Word.Properties.Resources.WriteText_Representation), typeof(Activities.Office.Word.Properties.Resources))]
[LocalizableDescription(nameof(Activities.Office.Word.Properties.Resources.WriteText_Description), typeof(Activities.Office.Word.Properties.Resources))]
[PathIndex(new[] { 60, 50, 60 })]
[SupportedOSPlatform("windows")]
public class WriteText : WordActivityBase
{
    /// <summary>
    /// Текст, который требуется записать.
    /// </summary>
    [LocalizableScreenName(nameof(Activities.Office.Word.Properties.Resources.WriteText_Text_ScreenName), typeof(Activities.Office.Word.Properties.Resources))]
    [LocalizableDescription(nameof(Activities.Office.Word.Properties.Resources.WriteText_Text_Description), typeof(Activities.Office.Word.Properties.Resources))]
    [IsRequired(true)]
    public string Text { get; set; }

    /// <summary>
    /// Переписать
    /// </summary>
    [LocalizableScreenName(nameof(Activities.Office.Word.Properties.Resources.WriteText_Rewrite_ScreenName), typeof(Activities.Office.Word.Properties.Resources))]
    [LocalizableDescription(nameof(Activities.Office.Word.Properties.Resources.WriteText_Rewrite_Description), typeof(Activities.Office.Word.Properties.Resources))]
    public bool Rewrite { get; set; } = true;

    /// <summary>
    /// Execute
    /// </summary>
    public override void Execute(int? optionID)
    {
        FileInfo fileInfo = new(WordFilePath);

        if (!fileInfo.Exists)
        {
            // Creates a zero-length file and disposes the returned stream at once. That closes the
            // handle before Word tries to open the path.
            fileInfo.Create().Dispose();
        }

        // The using declaration disposes the service when the function returns or throws. That
        // quits the Word instance it started.
        void action()
        {
            using WordService service = new(new FilePath(fileInfo.FullName));
            service.OpenWord(false);
            // Rewrite true means newLine false, so the document content is cleared and replaced.
            // With false the text is appended after the last word.
            service.WriteTextInWordFile(Text, !Rewrite);
        }

        // The WordService route runs only when OldWordMethodDisabled is enabled. Otherwise the
        // WordHelper route runs, with no timeout wrapper.
        if (!RpaFeatureManager.IsEnabled(Features.OldWordMethodDisabled))
        {
            OldWordMethod(fileInfo);
        }
        else
        {
            RunWithInnerTimeout(action);
        }
    }

    [Feature(Features.OldWordMethodDisabled, false)]
    private void OldWordMethod(FileInfo fileInfo)
    {
        Microsoft.Office.Interop.Word.Application wordApp = WordHelper.GetApp();
        try
        {
            WordHelper.WriteTextInWordFile(wordApp, fileInfo.FullName, Text, !Rewrite);
        }
        finally
        {
            // Runs in finally, so the Word instance from GetApp is handed to SafeQuit even when
            // the write throws.
            WordHelper.SafeQuit(wordApp);
        }
    }
}
