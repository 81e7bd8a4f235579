/*
 * Renames a directory on the FTP server through the inherited Connection by moving it to a path
 * derived from the source and a new name. Execute runs the null checks and the inherited checks in
 * a fixed sequence and calls MoveDirectory only after every one returns, so a throwing check means
 * no move is issued.
 */
using System.IO.Abstractions;
using Activities.FTP2.Core;
using Activities.FTP2.Properties;
using VALVINOR;
using VALVINOR.Core;
using VALVINOR.Core.Attributes;

namespace Activities.FTP2
{
    [LocalizableScreenName("RenameDirectory_ScreenName", typeof(Resources))]
    [LocalizableDescription("RenameDirectory_Description", typeof(Resources))]
    [LocalizableRepresentation("RenameDirectory_Representation", typeof(Resources))]
    [Image(typeof(RenameDirectory), "Activities.FTP2.Icons.rename_directory_icon.png")]
    [PathIndex(170, 150)]
    public class RenameDirectory : FTP2BaseActivity
    {
        public RenameDirectory() : this(null)
        {
        }

        public RenameDirectory(IFileSystem fileSystem) : base(fileSystem)
        {
        }

        #region Properties

        [LocalizableScreenName("ServerDirectoryPath_ScreenName", typeof(Resources))]
        [LocalizableDescription("ServerDirectoryPath_Description", typeof(Resources))]
        [IsRequired(true)]
        public string ServerDirectoryPath { get; set; }

        [LocalizableScreenName("NewDirectoryName_ScreenName", typeof(Resources))]
        [LocalizableDescription("NewDirectoryName_Description", typeof(Resources))]
        [IsRequired(true)]
        public string NewDirectoryName { get; set; }
        #endregion



        public override void Execute(int? optionID = default)
        {
            PropertyException.ThrowIfNull(ServerDirectoryPath, nameof(ServerDirectoryPath));
            PropertyException.ThrowIfNull(NewDirectoryName, nameof(NewDirectoryName));

            CheckConnection();
            CheckElementName(NewDirectoryName);
            // sourcePath is the value returned by PreparePath, not the raw ServerDirectoryPath,
            // and destinationPath is built from it, so the checks and MoveDirectory all work on
            // the same strings.
            var sourcePath = PreparePath(ServerDirectoryPath, true);
            var destinationPath = RenameElement(sourcePath, NewDirectoryName);
            // The source and destination checks come after both paths are built, because
            // CheckNoServerElement needs the computed destinationPath.
            CheckServerDirectory(sourcePath);
            CheckNoServerElement(destinationPath);
            Connection.MoveDirectory(sourcePath, destinationPath);
        }
    }
}
