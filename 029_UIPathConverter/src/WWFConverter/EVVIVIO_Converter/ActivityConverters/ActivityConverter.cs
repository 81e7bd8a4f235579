using VALVINOR;
using UIPathConverter.UIPathStructure;

namespace WWFConverter.EVVIVIO_Converter.ActivityConverters
{
    /// <summary>
    /// Converts the activities of one element name (UIPathKeyword) into EVVIVIO steps.
    /// </summary>
    internal abstract class ActivityConverter
    {
        /// <summary>
        /// The converters in lookup order; an activity none of them takes becomes a comment step.
        /// </summary>
        internal static IReadOnlyList<ActivityConverter> AvailableConverters { get; } = new ActivityConverter[]
        {
            new AssignConverter(),
            new IfConverter()
        };

        internal abstract string UIPathKeyword { get; }

        internal abstract ScriptBuilder AddEvvivioActivityStep(ScriptBuilder scriptBuilder, UIPathActivity activity, ConverterSettings settings);

        /// <summary>
        /// A property of the activity (argument or attribute) as a C# expression: "[x + 1]" becomes
        /// "x + 1"; plain text of a String argument becomes a verbatim string literal, of a Boolean
        /// one (or a True/False attribute) true or false.
        /// </summary>
        protected static string GetExpression(UIPathActivity activity, string propertyName)
        {
            var argument = activity.InArguments.Concat(activity.OutArguments).FirstOrDefault(a => a.Name == propertyName);
            var value = argument?.DefaultValue ?? (activity.Parameters.TryGetValue(propertyName, out var parameter) ? parameter : null);
            if (value == null)
                return "";
            // An attribute has no type of its own; a True/False one is read as a Boolean.
            var type = argument?.GetActualType() ?? (bool.TryParse(value, out _) ? typeof(bool) : null);
            return EVVIVIOConverter.DefaultValueExpression(value, type);
        }
    }
}
