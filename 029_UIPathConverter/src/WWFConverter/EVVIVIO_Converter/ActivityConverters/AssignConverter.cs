using VALVINOR;
using VALVINOR.Core.Base;
using UIPathConverter.UIPathStructure;

namespace WWFConverter.EVVIVIO_Converter.ActivityConverters
{
    /// <summary>
    /// Assign (To, Value) becomes an Assign step.
    /// </summary>
    internal class AssignConverter : ActivityConverter
    {
        internal override string UIPathKeyword => "Assign";

        internal override ScriptBuilder AddEvvivioActivityStep(ScriptBuilder scriptBuilder, UIPathActivity activity, ConverterSettings settings) =>
            scriptBuilder
                .WithStep<Assign>()
                .SetName(activity.DisplayName)
                .WithPropertyExpression("To", GetExpression(activity, "To"))
                .WithPropertyExpression("Value", GetExpression(activity, "Value"));
    }
}
