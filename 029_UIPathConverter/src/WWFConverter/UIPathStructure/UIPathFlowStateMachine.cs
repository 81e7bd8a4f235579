/*
 * Parses a StateMachine XAML element into a UIPathFlowStateMachine holding its variables, the
 * initial state id and one UIPathFlowState per State element owned by this machine. Each state
 * gets an entry activity container and a list of transitions, each with condition text, an
 * optional action container and a target state id. Under VisualBasic, variables are added to the
 * translator preamble before states are parsed, and each condition is translated to C#.
 * UIPathFlowState is the node type that carries a state's entry container and its transitions.
 */
using NLog;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Xml;
using UIPathConverter.UIPathStructure;
using UIPathConverter.UIPathStructure.Enums;
using WWFConverter.EVVIVIO_Converter;
using WWFConverter.UIPathParser.ParsingResult;

namespace WWFConverter.UIPathStructure
{
    internal class UIPathFlowStateMachine : UIPathActivityContainer
    {
        /// <summary>
        /// Holds this machine's InitialState attribute value, when present. ParsingStateAsync reads
        /// it to decide whether to parse a state's entry.
        /// </summary>
        private List<string> convertedState = new List<string>();
        public override ContainerType ContainerType => ContainerType.StateMachine;

        public List<UIPathArgument> Variables { get; private set; }

        public List<UIPathFlowState> FlowStates { get; set; }

        public string InitialState { get; set; }


        public UIPathFlowStateMachine()
        {
            Variables = new List<UIPathArgument>();
            FlowStates = new List<UIPathFlowState>();
        }

        internal static async Task<UIPathFlowStateMachine> ParseUIPathFlowChartAsync(XmlNode flowchartNode, XmlNamespaceManager namespaceManager, AbstractParsingResult parsingResult)
        {
            var logger = parsingResult.Settings.Logger;
            var expressionLanguage = parsingResult.Settings.ExpressionLanguage;

            var stateMachine = new UIPathFlowStateMachine();

            var initialStateAttribute = flowchartNode.Attributes.GetNamedItem("InitialState");
            if (initialStateAttribute != null)
            {
                stateMachine.convertedState.Add(initialStateAttribute.Value);
            }

            XmlAttribute? attr = flowchartNode.Attributes["DisplayName"];
            if (attr != null) { stateMachine.DisplayName = attr.Value; }

            attr = flowchartNode.Attributes["sap2010:Annotation.AnnotationText"];
            if (attr != null) { stateMachine.AnnotationText = attr.Value; }

            XmlNode? nodeVariables = flowchartNode.SelectSingleNode("a:StateMachine.Variables", namespaceManager);
            if (nodeVariables != null)
            {
                stateMachine.Variables = await UIPathArgument.ParseVariablesAsync(nodeVariables.ChildNodes, namespaceManager, parsingResult);
                if (expressionLanguage == ExpressionLanguage.VisualBasic)
                {
                    VisualBasicToCSharpExpressionTranslator.AddContainerVariablesToPreamble(stateMachine.Variables);
                }
            }

            // The initial state comes from the InitialState attribute when present. Otherwise it
            // is taken from the x:Name of a State nested under StateMachine.InitialState; without
            // either, it stays null.
            if (flowchartNode.Attributes["InitialState"] != null)
            {
                stateMachine.InitialState = flowchartNode.Attributes["InitialState"].Value;
            }
            else
            {
                XmlNode? nodeInitialState = flowchartNode.SelectSingleNode("a:StateMachine.InitialState/a:State", namespaceManager);
                if (nodeInitialState != null)
                {
                    // A nested initial State without x:Name yields an empty string rather than
                    // null.
                    stateMachine.InitialState = nodeInitialState.Attributes["x:Name"]?.Value ?? "";
                }
            }
              

            // Only states inside this element whose nearest enclosing StateMachine is this one are
            // collected, so nested state machines keep their own states.
            List<XmlNode> allState = flowchartNode.SelectNodes(".//a:State", namespaceManager).Cast<XmlNode>()
                .Where(s => s.SelectSingleNode("ancestor::a:StateMachine[1]", namespaceManager) == flowchartNode).ToList();

            logger?.Info("STATEMACHINE" + Environment.NewLine
                                    + "  DisplayName: " + (stateMachine.DisplayName ?? " < empty > ") + Environment.NewLine
                                    + "  InitialState: " + (stateMachine.InitialState ?? " < empty > ") + Environment.NewLine
                                    + $"  States: {allState.Count}" + Environment.NewLine
                                    + $"  Variables: {stateMachine.Variables.Count}");

            // States are awaited one at a time, so FlowStates ends up in document order.
            foreach (var state in allState)
            {
                await stateMachine.ParsingStateAsync(state, namespaceManager, parsingResult);
            }

            return stateMachine;
        }

        /// <summary>
        /// Builds one state and appends it to FlowStates. A State element without x:Name is ignored
        /// entirely and produces no entry.
        /// </summary>
        private async Task ParsingStateAsync(XmlNode stateNode, XmlNamespaceManager namespaceManager, AbstractParsingResult parsingResult)
        {
            if (stateNode.Attributes["x:Name"] == null)
            {
                return;
            }
            var logger = parsingResult.Settings.Logger;
            var expressionLanguage = parsingResult.Settings.ExpressionLanguage;


            var flowState = new UIPathFlowState()
            {
                Name = stateNode.Attributes["DisplayName"]?.Value ?? "",
                Id = stateNode.Attributes["x:Name"]?.Value ?? "",
                AnnotationText = stateNode.Attributes["sap2010:Annotation.AnnotationText"]?.Value ?? ""
            };

            // Finds Transition elements one level below any child of the state, such as inside a
            // State.Transitions wrapper.
            XmlNodeList transitionElements = stateNode.SelectNodes("./*/a:Transition", namespaceManager);

            logger?.Info("STATE" + Environment.NewLine
                                    + "  ID: " + (flowState.Id ?? " < empty > ") + Environment.NewLine
                                    + "  DisplayName: " + (flowState.Name ?? " < empty > ") + Environment.NewLine
                                    + $"  Transitions: {transitionElements.Count}");

            XmlNode? entryActivities = stateNode.SelectSingleNode("a:State.Entry", namespaceManager);
            if (entryActivities != null)
            {
                // The entry's first child is looked at for an InitialState attribute, as a nested
                // state machine would carry. If its value equals this machine's recorded initial
                // state, the entry is not parsed and ActivityContainer stays null; otherwise, or
                // without that attribute, the first child is parsed.
                var stateName = entryActivities.FirstChild.Attributes.Cast<XmlAttribute>().Where(x => x.Name == "InitialState").FirstOrDefault();
                if (stateName != null)
                {
                    if (!convertedState.Contains(stateName.Value))
                    {
                        flowState.ActivityContainer = await UIPathActivityContainer.ParseActivityAsync(
                        entryActivities.FirstChild, namespaceManager, new List<string>() { }, parsingResult);
                    }
                }
                else
                {
                    flowState.ActivityContainer = await UIPathActivityContainer.ParseActivityAsync(
                    entryActivities.FirstChild, namespaceManager, new List<string>() { }, parsingResult);
                }
            }

            foreach (object transition in transitionElements)
            {
                var transitionNode = transition as XmlNode;
                var stateTransition = new UIPathTransition()
                {
                    Name = transitionNode.Attributes["DisplayName"]?.Value ?? ""
                };

                // Condition text is either the element's inner text or, when that is empty, the
                // ExpressionText attribute of a nested VisualBasicValue. It ends as an empty
                // string when neither is present.
                XmlNode condition = transitionNode.SelectSingleNode("a:Transition.Condition", namespaceManager);
                if (condition != null)
                {
                    if (string.IsNullOrEmpty(condition.InnerText))
                    {
                        condition = condition.SelectSingleNode("mva:VisualBasicValue", namespaceManager);
                        if (condition != null)
                        {
                            var expressionTextAttribute = condition.Attributes.Cast<XmlNode>().Where(x => x.Name == "ExpressionText").FirstOrDefault();
                            if (expressionTextAttribute != null)
                            {
                                stateTransition.Condition = expressionTextAttribute.Value;
                            }

                        }
                    }
                    else
                    {
                        stateTransition.Condition = condition.InnerText;
                    }
                }

                if (stateTransition.Condition == null)
                {
                    stateTransition.Condition = "";
                }

                // Bracketed text has its first and last characters removed, so "[count > 3]"
                // becomes "count > 3".
                if (stateTransition.Condition.StartsWith('['))
                {
                    stateTransition.Condition = stateTransition.Condition.Remove(stateTransition.Condition.Length - 1, 1).Remove(0, 1);
                }

                logger?.Info("STATETRANSITION" + Environment.NewLine
                                    + "  Name: " + (stateTransition.Name ?? " < empty > ") + Environment.NewLine
                                    + "  Condition: " + (stateTransition.Condition ?? " < empty > "));

                // Translation happens after logging, so the log keeps the original VisualBasic
                // text.
                if (expressionLanguage == ExpressionLanguage.VisualBasic)
                {
                    stateTransition.Condition = await VisualBasicToCSharpExpressionTranslator.TranslateExpressionAsync(stateTransition.Condition);
                }

                XmlNode transitionActionContainer = transitionNode.SelectSingleNode("a:Transition.Action", namespaceManager);
                if (transitionActionContainer != null)
                {
                    stateTransition.ActivityContainerAction = await UIPathActivityContainer.ParseActivityAsync(
                       transitionActionContainer.FirstChild, namespaceManager, new List<string>() { }, parsingResult);
                }

                // The target comes from the To attribute, or else from the Transition.To element.
                // That element gives either the x:Name of a child named exactly State or the text
                // of its first child.
                if (transitionNode.Attributes["To"] != null)
                {
                    stateTransition.TargetStateId = transitionNode.Attributes["To"].Value;
                }
                else
                {
                    XmlNode? transitionToStateNode = transitionNode.SelectSingleNode("a:Transition.To", namespaceManager);
                    if (transitionToStateNode.ChildNodes.Cast<XmlNode>().Any(x => x.Name == "State"))
                    {
                        stateTransition.TargetStateId = transitionToStateNode.FirstChild.Attributes["x:Name"].Value;
                    }
                    else
                    {
                        stateTransition.TargetStateId = transitionToStateNode.FirstChild.InnerText;
                    }
                }

                // A markup reference such as "{x:Reference State1}" loses its braces and the
                // x:Reference keyword and is trimmed to "State1".
                if (stateTransition.TargetStateId.StartsWith("{") && stateTransition.TargetStateId.EndsWith("}"))
                {
                    stateTransition.TargetStateId = stateTransition.TargetStateId.TrimStart('{');
                    stateTransition.TargetStateId = stateTransition.TargetStateId.TrimEnd('}');
                    stateTransition.TargetStateId = stateTransition.TargetStateId.Replace("x:Reference", "").Trim();
                }

                flowState.Transitions.Add(stateTransition);
            }

            FlowStates.Add(flowState);
        }
    }

    /// <summary>
    /// State node in a state machine; it reports FlowNodeType.Decision.
    /// </summary>
    internal class UIPathFlowState : UIPathFlowNode
    {
        public override FlowNodeType FlowNodeType => FlowNodeType.Decision;
        /// <summary>
        /// Null when the state has no State.Entry element or when its entry was skipped.
        /// </summary>
        public UIPathActivityContainer ActivityContainer { get; set; }
        public string Name { get; set; }
        public List<UIPathTransition> Transitions { get; set; } = new List<UIPathTransition>();
    }
}
