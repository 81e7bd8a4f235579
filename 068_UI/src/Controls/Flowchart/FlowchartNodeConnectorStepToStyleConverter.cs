/*
 * Picks a WPF Style for a node connector from the connector's kind and the step of its parent
 * node. It mirrors the arrow converter's logic with connector style keys. Header connectors are
 * styled by the step's kind, ConditionalGoTo connectors by their true or false branch, and
 * everything else falls back to the style keyed by the NodeConnector type.
 */
using System;
using System.Windows;
using System.Windows.Data;
using VALVINOR.BaseActivities;
using VALVINOR.Core.Base;
using VALVINOR.Logic;
using UI.Flowchart.ViewModels.Connectors.NodeConnectors;
using UI.Flowchart.ViewModels.Connectors.NodeConnectors.Conditional;

namespace UI.Controls.Flowchart
{
    [ValueConversion(typeof(NodeConnectorViewModel), typeof(Style))]
    internal sealed class FlowchartNodeConnectorStepToStyleConverter : IValueConverter
    {
        /// <summary>
        /// Resolved on each use. It yields null instead of throwing if no style is keyed by the
        /// NodeConnector type.
        /// </summary>
        private Style DefaultStyle => Application.Current.TryFindResource(typeof(NodeConnector)) as Style;

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A non-connector value or a step that is not an ExecutableStep both go to the
            // default, leaving a typed step for the checks below.
            if (!(value is NodeConnectorViewModel connector) || 
                !(connector.ParentNode.Step is ExecutableStep step))
                return DefaultStyle;

            // Tested before ConditionalGoTo, so a header connector on a ConditionalGoTo step is
            // still styled as a header.
            if (connector is InternalContainerHeaderConnectorViewModel)
                return GetStyleForInternalContainerHeaderConnector(step);

            if (step.ActivityType == typeof(ConditionalGoTo))
                return GetStyleForConditionalGoToConnector(connector);

            return DefaultStyle;
        }

        /// <summary>
        /// Connector styles are never converted back into view models.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// A loop wins over every ActivityType match. An unlisted activity gets
        /// InternalHeaderConnectorStyle. FindResource throws if any of these keys is missing.
        /// </summary>
        private object GetStyleForInternalContainerHeaderConnector(ExecutableStep step)
        {
            if (step.IsLoop)
                return Application.Current.FindResource("LoopNodeConnectorStyle") as Style;
            
            if (step.ActivityType == typeof(If))
                return Application.Current.FindResource("ConditionalNodeConnectorStyle") as Style;

            if (step.ActivityType == typeof(IfTrue))
                return Application.Current.FindResource("IfTrueNodeConnectorStyle") as Style;

            if (step.ActivityType == typeof(ElseIf))
                return Application.Current.FindResource("ElseIfNodeConnectorStyle") as Style;
                
            if (step.ActivityType == typeof(IfFalse))
                return Application.Current.FindResource("IfFalseNodeConnectorStyle") as Style;
                
            if (step.ActivityType == typeof(Switch))
                return Application.Current.FindResource("SwitchNodeConnectorStyle") as Style;
        
            if (step.ActivityType == typeof(Case))
                return Application.Current.FindResource("CaseNodeConnectorStyle") as Style;
        
            if (step.ActivityType == typeof(DefaultCase))
                return Application.Current.FindResource("DefaultCaseNodeConnectorStyle") as Style;
            
            // else return default internal connector style
            return Application.Current.FindResource("InternalHeaderConnectorStyle") as Style;
        }
        
        /// <summary>
        /// Only the true-branch connector type gets the true style; any other connector on a
        /// ConditionalGoTo step gets the false style.
        /// </summary>
        private object GetStyleForConditionalGoToConnector(NodeConnectorViewModel connector)
        {
            if (connector is GoToConditionTrueConnectorViewModel)
                return Application.Current.FindResource("GoToConditionTrueConnectorStyle") as Style;
            
            return Application.Current.FindResource("GoToConditionFalseConnectorStyle") as Style;
        }
    }
}
