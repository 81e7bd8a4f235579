/*
 * Reads the tables of an existing Word document into a list of DataTable, stored in the Result
 * output property. Execute checks that the file exists before either path runs. A feature flag
 * then decides between a WordService opened inside the base class's timeout wrapper and the older
 * WordHelper path, whose Application is quit in a finally block.
 */
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Runtime.Versioning;
using Activities.Office.Word.Properties;
using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using CodeContractor.FeatureManagement;
using Microsoft.Office.Interop.Word;
using EVVIVIO.FeatureFlags;

namespace Activities.Office.Word;

[LocalizableScreenName(nameof(Resources.ReadTables_ScreenName), typeof(Resources))]
[LocalizableRepresentation(nameof(Resources.ReadTables_Representation), typeof(Resources))]
[LocalizableDescription(nameof(Resources.ReadTables_Description), typeof(Resources))]
[PathIndex(60, 50, 20)]
[SupportedOSPlatform("windows")]
public class ReadTables : WordActivityBase
{
    [LocalizableScreenName(nameof(Resources.ReadTables_Result_ScreenName), typeof(Resources))]
    [LocalizableDescription(nameof(Resources.ReadTables_Result_Description), typeof(Resources))]
    [IsOut]
    public List<DataTable> Result { get; set; }

    public override void Execute(int? optionID)
    {
        var fileInfo = new FileInfo(WordFilePath);
        if (!fileInfo.Exists)
        {
            throw new FileNotFoundException(string.Format(Resources.FileNotFoundException, WordFilePath), WordFilePath);
        }

        if (!RpaFeatureManager.IsEnabled(Features.WordServiceNewVersion))
        {
            OldWordMethod(fileInfo);
            return;
        }

        // Result takes the list returned by GetTables only if the lambda finishes; a timeout or
        // failure leaves Result as it was.
        this.Result = GetResultWithInnerTimeout(() =>
        {
            var filepath = new VALVINOR.Core.FilePath(fileInfo.FullName);
            using var word = new WordService(filepath);
            
            word.OpenWord(false);

            return word.GetTables();
        });
    }

    [Feature(Features.WordServiceNewVersion, false)]
    private void OldWordMethod(FileInfo fileInfo)
    {
        Application app = WordHelper.GetApp();

        try
        {
            // Result is assigned before SafeQuit runs in finally, so it is already set even if
            // quitting later throws.
            Result = WordHelper.GetTables(app, fileInfo.FullName);
        }
        finally
        {
            WordHelper.SafeQuit(app);
        }
    }
}
