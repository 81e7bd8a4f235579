/*
 * Shared base for the activities that act on an already opened document. It holds the Document
 * input, which is typed as the IWriterDocument interface and usually comes from
 * ConnectWriterActivity's Result.
 */
using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using Activities.OpenOffice.Writer.Types;
using Activities.OpenOffice.Writer.Properties;
using System.Diagnostics.CodeAnalysis;

namespace Activities.OpenOffice.Writer
{
    [LocalizablePath(nameof(Resources.WriterActivityFolder), typeof(Resources))]
    [PlatformCompatibility(VALVINOR.Enums.PlatformCompatibilityTypes.Linux, VALVINOR.Enums.PlatformCompatibilityTypes.Windows)]
    [Image(typeof(WriterActivityBase), "Activities.OpenOffice.Writer.Icons.OpenOfficeLogo.png")]
    public abstract class WriterActivityBase : Activity
    {
        [LocalizableScreenName(nameof(Resources.WriterActivityBase_Document_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.WriterActivityBase_Document_Description), typeof(Resources))]
        [IsRequired(true)]
        public IWriterDocument? Document { get; set; }

        [SuppressMessage(
            category: "Major Bug",
            checkId: "S1603:Parameterless constructor is unnecessary for \"abstract\" classes",
            Justification = "This is necessary in this case as it allow derived activities to automatically serialize parent activity properties.")]
        protected WriterActivityBase() { }
    }
}
