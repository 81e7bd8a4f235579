/*
 * Renames a file on the FTP server through the inherited Connection by moving it to a path derived
 * from the source and a new name. It follows the same check sequence as directory renaming, but
 * before checking the source and destination and calling MoveFile, it carries the source file's
 * extension over when the new name has none.
 */
using System;
using System.IO.Abstractions;
using Activities.FTP2.Core;
using Activities.FTP2.Properties;
using VALVINOR;
using VALVINOR.Core;
using VALVINOR.Core.Attributes;

namespace Activities.FTP2
{
    [LocalizableScreenName("RenameFile_ScreenName", typeof(Resources))]
    [LocalizableDescription("RenameFile_Description", typeof(Resources))]
    [LocalizableRepresentation("RenameFile_Representation", typeof(Resources))]
    [Image(typeof(RenameFile), "Activities.FTP2.Icons.rename_file_icon.png")]
    [PathIndex(170, 140)]
    public class RenameFile : FTP2BaseActivity
    {
        public RenameFile() : this(null)
        {
        }

        public RenameFile(IFileSystem fileSystem) : base(fileSystem)
        {
        }

        #region Properties


        [LocalizableScreenName("ServerFilePath_ScreenName", typeof(Resources))]
        [LocalizableDescription("ServerFilePath_Description", typeof(Resources))]
        [IsRequired(true)]
        public string ServerFilePath { get; set; }

        [LocalizableScreenName("NewFileName_ScreenName", typeof(Resources))]
        [LocalizableDescription("NewFileName_Description", typeof(Resources))]
        [IsRequired(true)]
        public string NewFileName { get; set; }
        #endregion



        public override void Execute(int? optionID = default)
        {
            PropertyException.ThrowIfNull(ServerFilePath, nameof(ServerFilePath));
            PropertyException.ThrowIfNull(NewFileName, nameof(NewFileName));

            CheckConnection();
            CheckElementName(NewFileName);
            var sourcePath = PreparePath(ServerFilePath, true);
            var destinationPath = RenameElement(sourcePath, NewFileName);
            // Both extensions are read as spans and include the leading dot; the new one is taken
            // from NewFileName alone, not from destinationPath.
            var sourceExtension = FileSystem.Path.GetExtension(sourcePath.AsSpan());
            var destinationExtension = FileSystem.Path.GetExtension(NewFileName.AsSpan());

            // The source extension is appended only when the source has one and the new name has
            // none: renaming "report.pdf" to "summary" targets "summary.pdf", "summary.txt" is
            // kept as given, and a source without an extension never gains one.
            if (sourceExtension.Length > 0 && destinationExtension.Length == 0)
            {
                destinationPath = $"{destinationPath}{sourceExtension}";
            }

            // These checks run after the extension is appended, so CheckNoServerElement tests the
            // same final destination that MoveFile receives.
            CheckServerFile(sourcePath);
            CheckNoServerElement(destinationPath);
            Connection.MoveFile(sourcePath, destinationPath);
        }
    }
}
