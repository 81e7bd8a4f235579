/*
 * Opens a zipped document file as a WriterDocument that the other Writer activities read, change
 * and save. Execute checks that FileName is set, then builds the document with a file system that
 * is either passed to the constructor or, when null, resolved from the Splat service locator on
 * first use. The document reads its content.xml as soon as it is built, so a missing or unreadable
 * file fails in this activity rather than in a later one.
 */
using Splat;
using VALVINOR;
using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using VALVINOR.Extensions;
using System.IO.Abstractions;
using Activities.OpenOffice.Writer.Types;
using Activities.OpenOffice.Writer.Properties;
using System.Runtime.Serialization;

namespace Activities.OpenOffice.Writer
{
    [LocalizableScreenName(nameof(Resources.ConnectWriter_ScreenName), typeof(Resources))]
    [LocalizableDescription(nameof(Resources.ConnectWriter_Description), typeof(Resources))]
    [LocalizableRepresentation(nameof(Resources.ConnectWriter_Representation), typeof(Resources))]
    [LocalizablePath(nameof(Resources.WriterActivityFolder), typeof(Resources))]
    [Image(typeof(WriterActivityBase), "Activities.OpenOffice.Writer.Icons.OpenOfficeLogo.png")]
    [PlatformCompatibility(VALVINOR.Enums.PlatformCompatibilityTypes.Linux, VALVINOR.Enums.PlatformCompatibilityTypes.Windows)]
    [PathIndex(71, 20, 10)]
    public class ConnectWriterActivity : Activity
    {
        /// <summary>
        /// The file system is excluded from serialization and may stay null until the FileSystem
        /// property resolves it.
        /// </summary>
        [IgnoreDataMember]
        private IFileSystem _fileSystem;

        [LocalizableScreenName(nameof(Resources.ConnectWriter_FileName_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.ConnectWriter_FileName_Description), typeof(Resources))]
        [IsFilePathChooser(true)]
        [IsRequired(true)]
        public string FileName { get; set; }

        [LocalizableScreenName(nameof(Resources.ConnectWriter_Result_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.ConnectWriter_Result_Description), typeof(Resources))]
        [IsOut(true, false)]
        public WriterDocument Result { get; set; }

        /// <summary>
        /// Passing null means the locator supplies the file system when Execute first needs it.
        /// </summary>
        public ConnectWriterActivity() : this(fileSystem: null) { }

        public ConnectWriterActivity(IFileSystem? fileSystem) => _fileSystem = fileSystem;

        /// <summary>
        /// ??= stores the resolved service, so the locator is asked at most once per instance.
        /// </summary>
        private IFileSystem FileSystem => _fileSystem ??= Locator.Current.GetRequiredService<IFileSystem>();

        public override void Execute(int? optionID)
        {
            PropertyException.ThrowIfNull(FileName);

            // Construction opens the file and parses content.xml at once, and any failure surfaces
            // as an InvalidOperationException.
            Result = new WriterDocument(FileSystem, FileName);
        }
    }
}
