using VALVINOR;
using VALVINOR.Core.Base;
using UIPathConverter.UIPathStructure;

namespace WWFConverter.EVVIVIO_Converter.ActivityConverters
{
    /// <summary>
    /// A sequence is written in place: its variables as Assign steps, then its activities in order.
    /// </summary>
    internal static class SequenceConverter
    {
        internal static void Convert(ScriptBuilder scriptBuilder, UIPathSequence sequence, ConverterSettings settings)
        {
            settings.Logger?.Info("STEP: Sequence: " + (sequence.DisplayName ?? "< empty >"));
            if (!string.IsNullOrWhiteSpace(sequence.AnnotationText))
                scriptBuilder.WithStep<Comment>().SetName("ANNOTATION: " + sequence.AnnotationText);
            if (sequence.Variables.Count > 0)
                EVVIVIOConverter.ConvertVariables(scriptBuilder, sequence.Variables, settings);
            foreach (var activity in sequence.Activities)
                EVVIVIOConverter.ConvertStep(scriptBuilder, activity, settings);
        }

        /// <summary>
        /// An activity no converter takes that holds others: the inner activities are written in
        /// its place.
        /// </summary>
        internal static void Convert(ScriptBuilder scriptBuilder, UIPathActivity activity, ConverterSettings settings)
        {
            foreach (var inner in activity.InnerActivities)
                EVVIVIOConverter.ConvertStep(scriptBuilder, inner, settings);
        }
    }
}
