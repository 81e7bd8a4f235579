/*
 * Passes a loaded CalcDocument to a new CalcQueryBuilder on the inherited file system and calls
 * its SaveXDoc, with no sheet or cell inputs.
 */
using System;
using System.IO.Abstractions;

using Activities.OpenOffice.Calc.Builder;
using Activities.OpenOffice.Calc.Properties;

using VALVINOR.Core.Attributes;

using static Activities.OpenOffice.Calc.Properties.Resources;

namespace Activities.OpenOffice.Calc {

    /// <summary>
    /// Activity to save the file.
    /// </summary>
    [LocalizableScreenName(nameof(SaveCalc_ScreenName), typeof(Resources))]
    [LocalizableDescription(nameof(SaveCalc_Description), typeof(Resources))]
    [LocalizableRepresentation(nameof(SaveCalc_Representation), typeof(Resources))]
    [PathIndex(71, 10, 60)]
    public class SaveCalc : CalcActivityBase {

        /// <summary>
        /// Uses the real disk unless a file system is injected through the other constructor.
        /// </summary>
        public SaveCalc() : this(new FileSystem()) { }

        public SaveCalc(IFileSystem fileSystem) : base(fileSystem) {
        }

        /// <summary>
        /// Only Document is required, and optionID is ignored.
        /// </summary>
        public override void Execute(int? optionID) {
            if (Document is null) {
                throw new ArgumentNullException(nameof(Document), Resources.DocumentWasNull_Exception);
            }

#pragma warning disable CA1806, IDE0059 // Do not ignore method results
            // The builder returned by SaveXDoc is discarded, hence the suppressed warnings; the
            // call is made only for its effect.
            new CalcQueryBuilder(FileSystem)
                .LoadFromXDoc(Document)
                .SaveXDoc();
#pragma warning restore CA1806, IDE0059 // Do not ignore method results
        }
    }
}
