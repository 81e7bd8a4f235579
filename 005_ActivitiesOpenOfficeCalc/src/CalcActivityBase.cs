using System;
using System.Diagnostics.CodeAnalysis;
using System.IO.Abstractions;
using System.Runtime.Serialization;

using Activities.OpenOffice.Calc.Builder.Types;
using Activities.OpenOffice.Calc.Properties;

using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using VALVINOR.Enums;

using static Activities.OpenOffice.Calc.Properties.Resources;

namespace Activities.OpenOffice.Calc {
    /// <summary>
    /// Provide the basic implementation of the Calc activities.
    /// </summary>
    [LocalizablePath(nameof(CalcActivityBase_Path), typeof(Resources))]
    [Image(typeof(CalcActivityBase), "Activities.OpenOffice.Calc.Icons.OpenOfficeLogo.png")]
    [PlatformCompatibility(PlatformCompatibilityTypes.Windows, PlatformCompatibilityTypes.Linux)]
    public abstract class CalcActivityBase : Activity {
        /// <summary>
        /// Every derived activity passes its file system through here, so a null argument fails at
        /// construction instead of on first file access.
        /// </summary>
        protected CalcActivityBase(IFileSystem fileSystem) {
            this.FileSystem = fileSystem ?? throw new ArgumentNullException(nameof(fileSystem));
        }

        /// <summary>
        /// Each activity works on this document; it is usually the Result produced by ConnectCalc.
        /// </summary>
        [LocalizableScreenName(nameof(CalcActivityBase_Document_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(CalcActivityBase_Document_Description), typeof(Resources))]
        [IsRequired(true)]
        public CalcDocument? Document { get; set; }

        protected IFileSystem FileSystem { get; private set; }

#pragma warning disable S1144, IDE0051 // Unused private types or members should be removed
        /// <summary>
        /// Required to ensure a meaningful file system is available after deserialization.
        /// Do NOT rely on the constructor to initialize the FileSystem field.
        /// </summary>
        /// <param name="context">The current serialization context.</param>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context) {
            // Deserialization skips constructors, so without this fallback FileSystem would be
            // null after a workflow is reloaded.
            FileSystem ??= new FileSystem();
        }

#pragma warning restore S1144, IDE0051 // Unused private types or members should be removed
    }
}
