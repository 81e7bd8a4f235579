/*
 * Maps a container node's view model to a WPF Style by the kind of step it holds. Loops are
 * checked first, then each conditional and switch activity type by exact type match. Anything
 * else, including a non-container value or a step that is not an ExecutableStep, gets the style
 * keyed by the ContainerNode type.
 */
using System;
using System.Windows;
using System.Windows.Data;
using VALVINOR.Core.Base;
using VALVINOR.Logic;
using UI.Flowchart.ViewModels.StepNodes;
using UI.Flowchart.ViewModels.StepNodes.Containers;

namespace UI.Controls.Flowchart
{
    [ValueConversion(typeof(ContainerNodeViewModel), typeof(Style))]
    internal sealed class FlowchartContainerNodeStepToStyleConverter : IValueConverter
    {
        /// <summary>
        /// TryFindResource returns null rather than throwing when no style is keyed by the
        /// ContainerNode type.
        /// </summary>
        private Style DefaultStyle => Application.Current.TryFindResource(typeof(ContainerNode)) as Style;

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Either check failing returns the default, so the ActivityType tests below always run
            // on a real ExecutableStep.
            if (!(value is ContainerNodeViewModel containerNodeVM) || !(containerNodeVM.Step is ExecutableStep step))
                return DefaultStyle;

            // Matched before any ActivityType test, so a loop step never reaches the If or Switch
            // styles. The later tests compare exact types and do not match subclasses.
            if (step.IsLoop)
                return Application.Current.FindResource("LoopContainerNodeStyle") as Style;
            
            if (step.ActivityType == typeof(If))
                return Application.Current.FindResource("ConditionContainerNodeStyle") as Style;

            if (step.ActivityType == typeof(IfTrue))
                return Application.Current.FindResource("IfTrueContainerNodeStyle") as Style;

            if (step.ActivityType == typeof(ElseIf))
                return Application.Current.FindResource("ElseIfContainerNodeStyle") as Style;
            
            if (step.ActivityType == typeof(IfFalse))
                return Application.Current.FindResource("IfFalseContainerNodeStyle") as Style;
            
            if (step.ActivityType == typeof(Switch))
                return Application.Current.FindResource("SwitchContainerNodeStyle") as Style;

            if (step.ActivityType == typeof(Case))
                return Application.Current.FindResource("CaseContainerNodeStyle") as Style;

            if (step.ActivityType == typeof(DefaultCase))
                return Application.Current.FindResource("DefaultCaseContainerNodeStyle") as Style;
            
            // else return default container node style
            return DefaultStyle;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
