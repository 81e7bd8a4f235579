/*
 * Writes the data tables supplied in Tables into an existing Word document. A feature flag chooses
 * between two code paths. With the flag on, Execute checks the file, opens it through a
 * WordService inside the base class's timeout wrapper and hands the tables to it. With the flag
 * off, OldWordLogic does the same through WordHelper and a Word Application that it quits
 * afterwards. In both paths a pause or cancel request is checked once, after Word is obtained and
 * before any table is written.
 */
using Microsoft.Office.Interop.Word;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Runtime.Versioning;
using Activities.Office.Word.Properties;
using VALVINOR.Core.Attributes;
using CodeContractor.FeatureManagement;
using EVVIVIO.FeatureFlags;

namespace Activities.Office.Word;

[LocalizableScreenName(nameof(Resources.FillTables_ScreenName), typeof(Resources))]
[LocalizableRepresentation(nameof(Resources.FillTables_Representation), typeof(Resources))]
[LocalizableDescription(nameof(Resources.FillTables_Description), typeof(Resources))]
[PathIndex(60, 50, 30)]
[SupportedOSPlatform("windows")]
public sealed class FillTables : WordActivityBase
{
    [LocalizableScreenName(nameof(Resources.FillTables_Tables_ScreenName), typeof(Resources))]
    [LocalizableDescription(nameof(Resources.FillTables_Tables_Description), typeof(Resources))]
    public List<DataTable> Tables { get; set; }

    public override void Execute(int? optionID)
    {
        // A disabled flag sends the call to the older path, which does not go through the timeout
        // wrapper, so Timeout has no effect there.
        if (!RpaFeatureManager.IsEnabled(Features.WordServiceNewVersion))
        {
            OldWordLogic();
            return;
        }

        RunWithInnerTimeout(() =>
        {
            var fileInfo = new FileInfo(WordFilePath);
            if (!fileInfo.Exists)
            {
                throw new FileNotFoundException(string.Format(Resources.FileNotFoundException, WordFilePath),
                    WordFilePath);
            }

            var filepath = new VALVINOR.Core.FilePath(fileInfo.FullName);
            // The using declaration disposes the service when the lambda ends, whether filling
            // succeeds or throws.
            using var word = new WordService(filepath);

            word.OpenWord(false);

            CheckPauseOrCancel();

            word.FillTablesInWord(Tables);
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

        Application app = WordHelper.GetApp();

        try
        {
            CheckPauseOrCancel();

            WordHelper.FillTablesInWord(app, fileInfo.FullName, Tables);
        }
        finally
        {
            WordHelper.SafeQuit(app);
        }
    }
}
