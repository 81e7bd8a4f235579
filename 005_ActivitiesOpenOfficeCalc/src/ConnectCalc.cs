/*
 * Opens a Calc file by path and exposes it as a CalcDocument, the same type the other Calc
 * activities take as their Document input. Execute checks the path and hands it to a new
 * CalcQueryBuilder built on the activity's file system. It stores the loaded document in Result.
 * The file system lives in a field that either constructor sets and that deserialization restores.
 */
using System;
using System.IO.Abstractions;
using System.Runtime.Serialization;

using Activities.OpenOffice.Calc.Builder;
using Activities.OpenOffice.Calc.Builder.Types;
using Activities.OpenOffice.Calc.Properties;

using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using VALVINOR.Enums;

using static Activities.OpenOffice.Calc.Properties.Resources;

namespace Activities.OpenOffice.Calc {

    /// <summary>
    /// Activity to connect to a Calc file.
    /// </summary>
    [LocalizablePath(nameof(CalcActivityBase_Path), typeof(Resources))]
    [LocalizableScreenName(nameof(ConnectCalc_ScreenName), typeof(Resources))]
    [LocalizableDescription(nameof(ConnectCalc_Description), typeof(Resources))]
    [LocalizableRepresentation(nameof(ConnectCalc_Representation), typeof(Resources))]
    [Image(typeof(CalcActivityBase), "Activities.OpenOffice.Calc.Icons.OpenOfficeLogo.png")]
    [PathIndex(71, 10, 10)]
    [PlatformCompatibility(PlatformCompatibilityTypes.Windows, PlatformCompatibilityTypes.Linux)]
    public class ConnectCalc : Activity {
        private IFileSystem _fileSystem;

        /// <summary>
        /// Path to the Calc file.
        /// </summary>
        [LocalizableScreenName(nameof(ConnectCalc_FileName_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(ConnectCalc_FileName_Description), typeof(Resources))]
        [IsFilePathChooser(FileType.Excel, true)]
        [IsRequired(true)]
        public string? FileName { get; set; }

        /// <summary>
        /// The resulting Calc file.
        /// </summary>
        [LocalizableScreenName(nameof(ConnectCalc_Result_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(ConnectCalc_Result_Description), typeof(Resources))]
        [IsOut(true, false)]
        public CalcDocument? Result { get; set; }

        /// <summary>
        /// The parameterless path works on the real disk through a new FileSystem.
        /// </summary>
        public ConnectCalc() {
            _fileSystem = new FileSystem();
        }

        /// <summary>
        /// Lets callers supply their own IFileSystem so that loading can run against any
        /// implementation; the argument is stored as given.
        /// </summary>
        public ConnectCalc(IFileSystem fileSystem) {
            _fileSystem = fileSystem;
        }

        /// <summary>
        /// optionID is not used, since there is only one way to connect. A null FileName throws
        /// before any file access.
        /// </summary>
        public override void Execute(int? optionID) {
            if (FileName is null) {
                throw new ArgumentNullException(nameof(FileName), Resources.FileNameWasNull_Exception);
            }

            // Each run builds a fresh builder, so Result is replaced every time and nothing
            // carries over between runs.
            Result = new CalcQueryBuilder(_fileSystem).LoadFromFile(FileName).GetCalcDocument();
        }

        /// <summary>
        /// Serializers that skip constructors leave the field null; this handler then supplies a
        /// default FileSystem so that Execute still has one.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context) {
            if (_fileSystem is null) { _fileSystem = new FileSystem(); }
        }
    }
}
