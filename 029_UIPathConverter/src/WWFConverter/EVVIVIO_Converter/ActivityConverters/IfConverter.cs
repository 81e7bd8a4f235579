using VALVINOR;
using UIPathConverter.UIPathStructure;

namespace WWFConverter.EVVIVIO_Converter.ActivityConverters
{
    /// <summary>
    /// If becomes an If step; the activities of If.Then and If.Else fill its two branches.
    /// </summary>
    internal class IfConverter : ActivityConverter
    {
        internal override string UIPathKeyword => "If";

        internal override ScriptBuilder AddEvvivioActivityStep(ScriptBuilder scriptBuilder, UIPathActivity activity, ConverterSettings settings)
        {
            scriptBuilder.If(GetExpression(activity, "Condition")).SetName(activity.DisplayName);
            var thenActivities = activity.InnerActivities.Where(a => a.OwnerProperty == "Then").ToList();
            var elseActivities = activity.InnerActivities.Where(a => a.OwnerProperty == "Else").ToList();
            if (thenActivities.Count > 0)
                scriptBuilder.Do(x => thenActivities.ForEach(a => EVVIVIOConverter.ConvertStep(x, a, settings)));
            if (elseActivities.Count > 0)
                scriptBuilder.ElseDo(x => elseActivities.ForEach(a => EVVIVIOConverter.ConvertStep(x, a, settings)));
            return scriptBuilder;
        }
    }
}
