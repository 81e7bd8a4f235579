/*
 * Saves the Word file named by WordFilePath under NewName in the chosen SaveFormat. The source
 * must exist. When the WordInisdeConnectorProcess feature is disabled, the save runs through
 * WordHelper with its own Word instance that is always quit. Otherwise a WordService opens the
 * file inside RunWithInnerTimeout. Both paths take the target from CreatePathToSave, which returns
 * a path without an extension.
 */
using System.IO;
using System.Runtime.Versioning;
using Activities.Office.Word.Properties;
using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using VALVINOR.Enums;
using CodeContractor.FeatureManagement;
using EVVIVIO.FeatureFlags;
using Application = Microsoft.Office.Interop.Word.Application;

namespace Activities.Office.Word
{
    [LocalizableScreenName(nameof(Resources.WordSaveAs_ScreenName), typeof(Resources))]
    [LocalizableDescription(nameof(Resources.WordSaveAs_Description), typeof(Resources))]
    [LocalizableRepresentation(nameof(Resources.WordSaveAs_Representation), typeof(Resources))]
    [PathIndex(60, 50, 50)]
    [SupportedOSPlatform("windows")]
    public class WordSaveAs : WordActivityBase
    {
        /// <summary>
        /// The target may be empty, a directory, or a file name with or without an extension;
        /// CreatePathToSave resolves each case.
        /// </summary>
        [LocalizableScreenName(nameof(Resources.WordSaveAs_NewName_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.WordSaveAs_NewName_Description), typeof(Resources))]
        [IsFilePathChooser(FileType.AllWord, true)]
        public string NewName { get; set; }

        [LocalizableScreenName(nameof(Resources.WordSaveAs_SaveFormat_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.WordSaveAs_SaveFormat_Description), typeof(Resources))]
        public WordSaveFormat SaveFormat { get; set; }

        public override void Execute(int? optionID)
        {
            var fileInfo = new FileInfo(WordFilePath);

            if (!fileInfo.Exists)
                throw new FileNotFoundException(string.Format(Resources.FileNotFoundException, WordFilePath), WordFilePath);

            // The feature-disabled path uses the older WordHelper flow, and the enabled path uses
            // WordService under the inner timeout.
            if (!RpaFeatureManager.IsEnabled(Features.WordInisdeConnectorProcess))
            {
                OldWordMethod(fileInfo);
            }
            else
            {
                RunWithInnerTimeout(() =>
                {
                    // The service is disposed when the lambda ends, including when SaveAs throws.
                    using var service = new WordService(new FilePath(fileInfo.FullName));
                    service.OpenWord(false);
                
                    var saveToFileInfo = new FileInfo(CreatePathToSave(NewName));
                    service.SaveAs(saveToFileInfo.FullName, SaveFormat);
                
                });
            }
        }
        
        [Feature(Features.WordInisdeConnectorProcess, false)]
        private void OldWordMethod(FileInfo fileInfo)
        {
            Microsoft.Office.Interop.Word.Application app = WordHelper.GetApp();
            var fileInfoNewPath = new FileInfo(CreatePathToSave(NewName));
            // The finally block quits Word and releases it even when opening or saving throws.
            try
            {
                WordHelper.SaveAs(app, fileInfo.FullName, fileInfoNewPath.FullName, SaveFormat);
            }
            finally
            {
                app.SafeQuit();
            }
        }

        /// <summary>
        /// With WordFilePath "C:\d\a.docx": an empty path gives "C:\d\a", "C:\out\" gives
        /// "C:\out\a", "C:\out\b.pdf" gives "C:\out\b", an existing directory "C:\out\sub" gives
        /// "C:\out\sub\a", and anything else is returned as is.
        /// </summary>
        private string CreatePathToSave(string path)
        {
            string oldName = System.IO.Path.GetFileNameWithoutExtension(WordFilePath);
            if (string.IsNullOrWhiteSpace(path))
                return System.IO.Path.ChangeExtension(WordFilePath, null);

            if (string.IsNullOrWhiteSpace(System.IO.Path.GetFileNameWithoutExtension(path)))
                return System.IO.Path.Combine(path, oldName);            //Если только директорию указали, сохраняем с тем же именем

            if (!string.IsNullOrEmpty(System.IO.Path.GetExtension(path)))
                return System.IO.Path.ChangeExtension(path, null);       //если пользователь дал расширение файла - срезаем его            

            // The check for an existing directory comes after the extension test, so an existing
            // directory whose name contains a dot is treated as a file name and has its last
            // dot-part removed.
            if (Directory.Exists(path))
                return System.IO.Path.Combine(path, oldName);            //Если не было расширения в имени (дот нет), смотрим на директорию есть ли она 

            return path;
        }
    }
}
