/*
 * Picks a WPF Style for a flowchart arrow from the arrow's source connector and the step behind
 * that connector's parent node. Arrows leaving an internal container header get a style chosen by
 * the kind of step. Arrows leaving a ConditionalGoTo step get a true or a false style. Every other
 * case, including a value that is not an ArrowViewModel or a step that is not an ExecutableStep,
 * gets the style keyed by the FlowchartArrow type.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media.Animation;
using VALVINOR.BaseActivities;
using VALVINOR.Core.Base;
using VALVINOR.Logic;
using UI.Flowchart.ViewModels;
using UI.Flowchart.ViewModels.Connectors.NodeConnectors;
using UI.Flowchart.ViewModels.Connectors.NodeConnectors.Conditional;

namespace UI.Controls.Flowchart
{
    [ValueConversion(typeof(ArrowViewModel), typeof(Style))]
    internal sealed class FlowchartArrowViewModelToStyleConverter : IValueConverter
    {
        /// <summary>
        /// Looked up again on every access. TryFindResource yields null instead of throwing when no
        /// style is registered under the FlowchartArrow type key.
        /// </summary>
        private Style DefaultStyle => Application.Current.TryFindResource(typeof(FlowchartArrow)) as Style;

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (!(value is ArrowViewModel arrowViewModel))
                return DefaultStyle;

            var sourceConnector = arrowViewModel.SourceNodeConnector;
            // Only an ExecutableStep carries the IsLoop and ActivityType values the checks below
            // read, so any other kind of step keeps the default style.
            if (!(sourceConnector.ParentNode.Step is ExecutableStep step))
                return DefaultStyle;
            
            // The header test runs before the ConditionalGoTo test, so a header connector is
            // styled by its step's kind even when that step is a ConditionalGoTo.
            if (sourceConnector is InternalContainerHeaderConnectorViewModel)
                return GetStyleForArrowAttachedToHeader(step);

            if (step.ActivityType == typeof(ConditionalGoTo))
                return GetStyleForConditionalGoToArrow(sourceConnector);

            return DefaultStyle;
            
        }

        /// <summary>
        /// The binding is one-way only; writing a style back to a view model throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
        
        /// <summary>
        /// IsLoop is tested first, so a loop step gets the loop style whatever its ActivityType is.
        /// Any activity not listed falls through to InternalHeaderArrowStyle. FindResource throws
        /// if a key is not defined, unlike the TryFindResource used for the default.
        /// </summary>
        private object GetStyleForArrowAttachedToHeader(ExecutableStep step)
        {
            if (step.IsLoop)
                return Application.Current.FindResource("LoopNodeArrowStyle") as Style;
            
            if (step.ActivityType == typeof(If))
                return Application.Current.FindResource("ConditionalNodeArrowStyle") as Style;

            if (step.ActivityType == typeof(IfTrue))
                return Application.Current.FindResource("IfTrueNodeArrowStyle") as Style;

            if (step.ActivityType == typeof(ElseIf))
                return Application.Current.FindResource("ElseIfNodeArrowStyle") as Style;
            
            if (step.ActivityType == typeof(IfFalse))
                return Application.Current.FindResource("IfFalseNodeArrowStyle") as Style;
            
            if (step.ActivityType == typeof(Switch))
                return Application.Current.FindResource("SwitchNodeArrowStyle") as Style;

            if (step.ActivityType == typeof(Case))
                return Application.Current.FindResource("CaseNodeArrowStyle") as Style;

            if (step.ActivityType == typeof(DefaultCase))
                return Application.Current.FindResource("DefaultCaseNodeArrowStyle") as Style;
            
            // else is inner activity in container
            return Application.Current.FindResource("InternalHeaderArrowStyle") as Style;
        }

        /// <summary>
        /// Every connector that is not a GoToConditionTrueConnectorViewModel is styled as the false
        /// branch.
        /// </summary>
        private object GetStyleForConditionalGoToArrow(NodeConnectorViewModel sourceConnector)
        {
            if (sourceConnector is GoToConditionTrueConnectorViewModel)
                return Application.Current.FindResource("GoToConditionTrueArrowStyle") as Style;
            
            return Application.Current.FindResource("GoToConditionFalseArrowStyle") as Style;
        }
    }
}
