/*
 * Reads the text of an existing Word document into the Text output property. When AddNumbering is
 * set it uses the paragraph-aware read method, otherwise the plain one. Execute verifies the file,
 * then a feature flag picks either the WordService path, run under the base class's timeout, or
 * the older WordHelper path. In the older path, Word is quit before any read failure is rethrown.
 */
using System;
using System.IO;
using System.Runtime.Versioning;
using Activities.Office.Word.Properties;
using VALVINOR.Core.Attributes;
using CodeContractor.FeatureManagement;
using EVVIVIO.FeatureFlags;
using FilePath = VALVINOR.Core.FilePath;

namespace Activities.Office.Word;

[LocalizableScreenName(nameof(Resources.ReadText_ScreenName), typeof(Resources))]
[LocalizableRepresentation(nameof(Resources.ReadText_Representation), typeof(Resources))]
[LocalizableDescription(nameof(Resources.ReadText_Description), typeof(Resources))]
[PathIndex(60, 50, 10)]
[SupportedOSPlatform("windows")]
public class ReadText : WordActivityBase
{
    [LocalizableScreenName(nameof(Resources.ReadText_AddNumbering_ScreenName), typeof(Resources))]
    [LocalizableDescription(nameof(Resources.ReadText_AddNumbering_Description), typeof(Resources))]
    public bool AddNumbering { get; set; }

    [LocalizableScreenName(nameof(Resources.ReadText_Text_ScreenName), typeof(Resources))]
    [LocalizableDescription(nameof(Resources.ReadText_Text_Description), typeof(Resources))]
    [IsOut]
    public string Text { get; set; }

    public override void Execute(int? optionID)
    {
        var fileInfo = new FileInfo(WordFilePath);
        // The FilePath is built before the existence check and is reused by the lambda below.
        var filepath = new FilePath(fileInfo.FullName);
        if (!fileInfo.Exists)
        {
            throw new FileNotFoundException(string.Format(Resources.FileNotFoundException, WordFilePath), WordFilePath);
        }

        if (!RpaFeatureManager.IsEnabled(Features.WordServiceNewVersion))
        {
            OldWordLogic();
            return;
        }

        // Text is assigned only when the lambda returns within the timeout.
        Text = this.GetResultWithInnerTimeout(() =>
        {
            using var word = new WordService(filepath);
            word.OpenWord(false);
            // AddNumbering selects between the two read methods, and OldWordLogic makes the same
            // choice.
            return AddNumbering ? word.ReadTextWithParagraphsFromFile() : word.ReadTextFromFile();
        });
    }

    [Feature(Features.WordServiceNewVersion, false)]
    private void OldWordLogic()
    {
        var fileInfo = new FileInfo(WordFilePath);
        if (!fileInfo.Exists)
        {
            throw new FileNotFoundException(string.Format(Resources.FileNotFoundException, WordFilePath), WordFilePath);
        }

        // A read failure is held here so that SafeQuit runs in finally first, and the exception is
        // thrown only after Word has been quit.
        Exception exception = null;

        var app = WordHelper.GetApp();

        try
        {
            Text = AddNumbering
                ? WordHelper.ReadTextWithParagraphsFromFile(app, fileInfo.FullName)
                : WordHelper.ReadTextFromFile(app, fileInfo.FullName);
        }
        catch (Exception ex)
        {
            exception = ex;
        }
        finally
        {
            WordHelper.SafeQuit(app);
        }

        if (exception != null)
            throw exception;
    }
}
