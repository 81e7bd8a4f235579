/*
 * Builds a flowchart model from a workflow XAML Flowchart element. ParseUIPathFlowChartAsync reads
 * the display name, annotation, variables and start reference. It then gathers every FlowStep,
 * FlowDecision and FlowSwitch below the element, drops those inside a nested Flowchart, and passes
 * each remaining one to ParseFlowNodeAsync. ParseFlowNodeAsync turns one element into a node that
 * records its successors only as x:Name ids and appends it to FlowNodes, with Checknode guarding
 * that append by id. The Settings on the shared parsing result supply the logger and decide
 * whether conditions and switch expressions are translated from Visual Basic to C#.
 */
using System.Xml;
using UIPathConverter.UIPathStructure.Enums;
using UIPathConverter.UIPathStructure;
using WWFConverter.UIPathParser.ParsingResult;
using WWFConverter.EVVIVIO_Converter;
using System.Linq;
using System.Text.RegularExpressions;

namespace UIPathConverter.UIPathStructure
{
    internal class UIPathFlowchart : UIPathActivityContainer
    {
        /// <summary>
        /// A missing DisplayName, annotation, variables element or start reference is guarded by a
        /// null check, so it leaves a null or empty value instead of failing.
        /// </summary>
        internal static async Task<UIPathFlowchart> ParseUIPathFlowChartAsync(XmlNode flowchartNode, XmlNamespaceManager namespaceManager, AbstractParsingResult parsingResult)
        {
            var logger = parsingResult.Settings.Logger;
            var expressionLanguage = parsingResult.Settings.ExpressionLanguage; 
            var flowchart = new UIPathFlowchart();

            var displayNameAttribute = flowchartNode.Attributes["DisplayName"];
            if (displayNameAttribute != null)
            {
                flowchart.DisplayName = displayNameAttribute.Value;
            }

            var annotationTextAttribute = flowchartNode.Attributes["sap2010:Annotation.AnnotationText"];
            if (annotationTextAttribute != null)
                flowchart.AnnotationText = annotationTextAttribute.Value;

            var variablesNode = flowchartNode.SelectSingleNode("a:Flowchart.Variables", namespaceManager);
            if (variablesNode != null)
            {
                flowchart.Variables = await UIPathArgument.ParseVariablesAsync(variablesNode.ChildNodes, namespaceManager, parsingResult);

                // Add container variables to preamble
                if (expressionLanguage == ExpressionLanguage.VisualBasic)
                {
                    VisualBasicToCSharpExpressionTranslator.AddContainerVariablesToPreamble(flowchart.Variables);
                }
            }

            // Variables is either the list parsed above or the constructor's empty list, so Count
            // has a list to read in both cases.
            logger?.Info($"FLOWCHART{Environment.NewLine}  DisplayName: {flowchart.DisplayName ?? " < empty > "}"
                                                   + $"{Environment.NewLine}  Variables: {flowchart.Variables.Count}");

            // Only a start node given as an x:Reference is read, and its text is the target's
            // x:Name. For example, a reference with text __ReferenceID0 gives StartNodeId
            // "__ReferenceID0". A start node written inline leaves StartNodeId null.
            var startNode = flowchartNode.SelectSingleNode("a:Flowchart.StartNode/x:Reference", namespaceManager);
            if (startNode != null)
            {
                flowchart.StartNodeId = startNode.InnerText;
            }

            // The .// searches reach nodes defined inline inside another node's Next, True, False
            // or Default element, so those get parsed as nodes of their own. Nodes under a nested
            // Flowchart are then removed, so only nodes outside every nested flowchart remain.
            var nestedFlowcharts = flowchartNode.SelectNodes(".//a:Flowchart", namespaceManager);
            var listofflowNodes = flowchartNode.SelectNodes(".//a:FlowStep", namespaceManager).Cast<XmlNode>().ToList();
            foreach(XmlNode nestedFlowchart in nestedFlowcharts)
            {
                var nestedNodes = nestedFlowchart.SelectNodes(".//a:FlowStep", namespaceManager);
                // Removal compares node objects, so a FlowStep is dropped when it is the same node
                // as one found under any nested Flowchart. With no nested flowcharts the list
                // stays whole.
                listofflowNodes = listofflowNodes.Where(x => !nestedNodes.Cast<XmlNode>().Any(z => z.Equals(x))).Select(x => x).ToList();               
            }
            // All steps are parsed first, then all decisions, then all switches, so FlowNodes
            // follows that grouping rather than document order.
            foreach (XmlNode flowStepNode in listofflowNodes)
            {
                // Checknode skips nodes without an x:Name and ids already added, so the first node
                // parsed under a given id wins.
                if (flowchart.Checknode(flowStepNode, flowchart))
                {
                    await flowchart.ParseFlowNodeAsync(flowStepNode, namespaceManager, parsingResult); 
                }
            }
            // Decisions are filtered against nested flowcharts in the same way as steps.
            var listofflowdecision = flowchartNode.SelectNodes(".//a:FlowDecision", namespaceManager).Cast<XmlNode>().ToList();
            foreach (XmlNode nestedFlowchart in nestedFlowcharts)
            {
                var nestedNodes = nestedFlowchart.SelectNodes(".//a:FlowDecision", namespaceManager);
                listofflowdecision = listofflowdecision.Where(x => !nestedNodes.Cast<XmlNode>().Any(z => z.Equals(x))).Select(x => x).ToList();
            }
            foreach (XmlNode flowStepNode in listofflowdecision)
            {
                if (flowchart.Checknode(flowStepNode, flowchart))
                {
                    await flowchart.ParseFlowNodeAsync(flowStepNode, namespaceManager, parsingResult);
                }
            }

            // Switches are filtered against nested flowcharts in the same way as steps.
            var listofflowswitch = flowchartNode.SelectNodes(".//a:FlowSwitch", namespaceManager).Cast<XmlNode>().ToList();
            foreach (XmlNode nestedFlowchart in nestedFlowcharts)
            {
                var nestedNodes = nestedFlowchart.SelectNodes(".//a:FlowSwitch", namespaceManager);
                listofflowswitch = listofflowswitch.Where(x => !nestedNodes.Cast<XmlNode>().Any(z => z.Equals(x))).Select(x => x).ToList();
            }
            foreach (XmlNode flowStepNode in listofflowswitch)
            {
                if(flowchart.Checknode(flowStepNode, flowchart))
                {
                    await flowchart.ParseFlowNodeAsync(flowStepNode, namespaceManager, parsingResult);
                }
            }

            return flowchart;
        }

        /// <summary>
        /// Dispatches on the element's qualified Name, so only unprefixed FlowStep, FlowDecision
        /// and FlowSwitch elements produce a node, and any other name adds nothing. The x:Name
        /// Value is read without a null check, so callers must pass a node that has it, which
        /// Checknode ensures.
        /// </summary>
        private async Task ParseFlowNodeAsync(XmlNode flowStepNode, XmlNamespaceManager namespaceManager, AbstractParsingResult parsingResult)
        {
            var logger = parsingResult.Settings.Logger;
            var expressionLanguage = parsingResult.Settings.ExpressionLanguage;

            var flowStepIdAttribute = flowStepNode.Attributes["x:Name"];
            if (flowStepNode.Name == "FlowStep")
            {
                var flowStep = new UIPathFlowStep
                {
                    Id = flowStepIdAttribute.Value
                };
                logger?.Info("FLOWSTEP" + Environment.NewLine +
                            "  ID: " + (flowStep.Id ?? " < empty > "));

                // The activity is the last child that is neither the view-state element nor
                // FlowStep.Next. LocalName ignores the prefix, so a prefixed ViewState element is
                // excluded too.
                XmlNode activityNode = null;
                foreach (XmlNode childNode in flowStepNode.ChildNodes)
                {
                    if (childNode.LocalName != "WorkflowViewStateService.ViewState" && childNode.LocalName != "FlowStep.Next")
                        activityNode = childNode;
                }
                // A step with no such child keeps a null ActivityContainer.
                if (activityNode != null)
                    flowStep.ActivityContainer = await UIPathActivityContainer.ParseActivityAsync(activityNode, namespaceManager, new List<string>(), parsingResult);

                // Only the FlowStep.Next element is read. Its first child is either an
                // x:Reference, whose text is the target id, or the target written inline, whose
                // x:Name is taken while the descendant search parses that node separately. Without
                // the element NextStepId stays null, and the step is added in every case.
                var nextStepNode = flowStepNode.SelectSingleNode("a:FlowStep.Next", namespaceManager);
                if (nextStepNode != null)
                {
                    if (nextStepNode.FirstChild.Name == "x:Reference")
                    {
                        flowStep.NextStepId = nextStepNode.FirstChild.InnerText;
                        FlowNodes.Add(flowStep);
                    }
                    else
                    {
                        flowStep.NextStepId = nextStepNode.FirstChild.Attributes["x:Name"]?.Value;
                        FlowNodes.Add(flowStep);
                    }
                }
                else
                {
                    FlowNodes.Add(flowStep);
                }

            }
            else if (flowStepNode.Name == "FlowDecision")
            {
                // DisplayName falls back to an empty string, so Name is never null here.
                var flowDecision = new UIPathFlowDecision
                {
                    Id = flowStepIdAttribute.Value,
                    Name = flowStepNode.Attributes["DisplayName"]?.Value ?? ""
                };

                // The Condition attribute wins when present. Otherwise the first child of
                // FlowDecision.Condition supplies it: a Literal's Value attribute, or else that
                // child's text.
                var conditionAttribute = flowStepNode.Attributes["Condition"];
                if (conditionAttribute != null)
                {
                    flowDecision.Condition = conditionAttribute.Value;
                }
                else
                {
                    var conditionElement = flowStepNode.SelectSingleNode("a:FlowDecision.Condition", namespaceManager);
                    if (conditionElement != null && conditionElement.HasChildNodes)
                    {
                        if (conditionElement.FirstChild.Name == "Literal")
                        {
                            flowDecision.Condition = conditionElement.FirstChild.Attributes["Value"]?.Value;
                        }
                        else
                        {
                            flowDecision.Condition = conditionElement.FirstChild.InnerText;
                        }

                        // When that child yields no text, its ExpressionText attribute is wrapped
                        // in square brackets. For example, ExpressionText "count > 3" gives
                        // "[count > 3]", the bracketed form of a Visual Basic expression written
                        // as an attribute.
                        if (string.IsNullOrWhiteSpace(flowDecision.Condition))
                        {
                            var expressionTextAttr = conditionElement.FirstChild.Attributes.Cast<XmlAttribute>().FirstOrDefault(x => x.Name == "ExpressionText");
                            if (expressionTextAttr != null)
                            {
                                flowDecision.Condition = "[" + expressionTextAttr.Value + "]";
                            }
                        }
                    }
                }

                // Logging happens before translation, so the log records the condition as written
                // in the XAML.
                logger?.Info("FLOWDECISION" + Environment.NewLine +
                            "  ID: " + (flowDecision.Id ?? " < empty > ") + Environment.NewLine +
                            "  Name: " + (flowDecision.Name ?? " < empty > ") + Environment.NewLine +
                            "  Condition: " + (flowDecision.Condition ?? " < empty > "));
                if (expressionLanguage == ExpressionLanguage.VisualBasic)
                {
                    // For Visual Basic projects the condition is replaced by its C# translation,
                    // so later consumers see only the translated text.
                    flowDecision.Condition = await VisualBasicToCSharpExpressionTranslator.TranslateExpressionAsync(flowDecision.Condition);
                }


                // For the True target, an x:Reference child gives its text, while an inline node
                // gives its x:Name, which must be present because Value is read directly.
                var trueElement = flowStepNode.SelectSingleNode("a:FlowDecision.True", namespaceManager);
                if (trueElement != null)
                {


                    if (trueElement.FirstChild.Name == "x:Reference")
                    {
                        flowDecision.TrueNodeId = trueElement.FirstChild.InnerText;
                    }
                    else
                    {
                        flowDecision.TrueNodeId = trueElement.FirstChild.Attributes["x:Name"].Value;
                    }
                }

                // When the element gave nothing, the True attribute is read instead. The regex
                // takes the text between "Reference" and the next "}" and trims it, so
                // "{x:Reference __ReferenceID5}" gives "__ReferenceID5". No True attribute leaves
                // null, and an attribute without that pattern gives an empty string.
                if (string.IsNullOrEmpty(flowDecision.TrueNodeId))
                {
                    flowDecision.TrueNodeId = flowStepNode.Attributes.Cast<XmlAttribute>()
                                                          .Where(x => x.Name == "True")
                                                          .Select(x => Regex.Match(x.Value, @"(?<=Reference).*?(?=})").Value.Trim())
                                                          .FirstOrDefault();
                }

                // The False target is resolved by the same two steps as the True target.
                var falseElement = flowStepNode.SelectSingleNode("a:FlowDecision.False", namespaceManager);
                if (falseElement != null)
                {
                    if (falseElement.FirstChild.Name == "x:Reference")
                    {
                        flowDecision.FalseNodeId = falseElement.FirstChild.InnerText;
                    }
                    else
                    {
                        flowDecision.FalseNodeId = falseElement.FirstChild.Attributes["x:Name"].Value;
                    }
                }

                if (string.IsNullOrEmpty(flowDecision.FalseNodeId))
                {
                    flowDecision.FalseNodeId = flowStepNode.Attributes.Cast<XmlAttribute>()
                                                          .Where(x => x.Name == "False")
                                                          .Select(x => Regex.Match(x.Value, @"(?<=Reference).*?(?=})").Value.Trim())
                                                          .FirstOrDefault();
                }

                FlowNodes.Add(flowDecision);
            }
            else if (flowStepNode.Name == "FlowSwitch")
            {
                
                // Id and Name follow the same rules as a decision. Each Variants.Add below pairs a
                // case key with the x:Name of that branch's target.
                var flowSwitch = new WWFConverter.UIPathStructure.UIPathFlowSwitch
                {
                    Id = flowStepIdAttribute.Value,
                    Name = flowStepNode.Attributes["DisplayName"]?.Value ?? ""
                };
                

                // An Expression attribute wins, and the element form is read only when the
                // attribute is absent.
                var expressionAttribute = flowStepNode.Attributes["Expression"];
                if (expressionAttribute != null)
                {
                    flowSwitch.Expression = expressionAttribute.Value;
                }
                else
                {
                    var expressionElement = flowStepNode.SelectSingleNode("a:FlowSwitch.Expression", namespaceManager);
                    if (expressionElement != null && expressionElement.HasChildNodes)
                    {
                        // The mva:VisualBasicValue child is read, otherwise the first child (a C#
                        // value or a Literal): its ExpressionText, a Literal's Value, else its text.
                        expressionElement = expressionElement.SelectSingleNode("mva:VisualBasicValue", namespaceManager) ?? expressionElement.FirstChild;
                        // <FlowSwitch.Expression><mva:VisualBasicValue x:TypeArguments="x:String" ExpressionText="callerName" AddFocusedElementScopeProperty="False">
                        flowSwitch.Expression = expressionElement.Attributes?.Cast<XmlAttribute>().FirstOrDefault(x => x.Name == "ExpressionText" || x.Name == "Value")?.Value ?? expressionElement.InnerText;
                    }
                }

                logger?.Info("FLOWSWITCH" + Environment.NewLine +
                            "  ID: " + (flowSwitch.Id ?? " < empty > ") + Environment.NewLine +
                            "  Name: " + (flowSwitch.Name ?? " < empty > ") + Environment.NewLine +
                            "  Expression: " + (flowSwitch.Expression ?? " < empty > "));

                // As with decisions, the log above holds the untranslated expression and only the
                // stored value is translated.
                if (expressionLanguage == ExpressionLanguage.VisualBasic)
                {
                    flowSwitch.Expression = await VisualBasicToCSharpExpressionTranslator.TranslateExpressionAsync(flowSwitch.Expression);
                }


                // A FlowSwitch.Default element without attributes is searched for a FlowStep
                // child, whose x:Name becomes the "default" entry. A default given as a reference
                // or as another node kind therefore adds no entry, while an element that has
                // attributes supplies its own x:Name.
                var defaultElement = flowStepNode.SelectSingleNode("a:FlowSwitch.Default", namespaceManager);
                if (defaultElement != null)
                {
                    if (defaultElement.Attributes.Count == 0)
                    {
                        defaultElement = defaultElement.SelectSingleNode("a:FlowStep", namespaceManager);
                        if (defaultElement != null)
                        {
                            // <FlowSwitch Expression="Cast10(row(&quot;Field&quot;), captchaField)">
                            //<FlowSwitch.Default>
                            //    < FlowStep Next = "{x:Reference __ReferenceID43}" sap:VirtualizedContainerService.HintSize = "954,121" sap2010:WorkflowViewState.IdRef = "FlowStep_3" x:Name = "clickButton" >
                            flowSwitch.Variants.Add("default", defaultElement.Attributes["x:Name"].Value);
                        }
                    }
                    else
                    {
                        flowSwitch.Variants.Add("default", defaultElement.Attributes["x:Name"].Value);
                    }
                }


                // Every other child element is read as a case, keyed by x:Key (a string literal in a
                // switch of x:String) and pointing to its x:Name; a duplicate key makes Add throw.
                var isString = flowStepNode.Attributes["x:TypeArguments"]?.Value == "x:String";
                // a:* matches child elements in the a namespace. Default and Expression are
                // filtered out by their unprefixed Name, and each remaining element must carry
                // both x:Key and x:Name.
                var variantNodes = flowStepNode.SelectNodes("a:*", namespaceManager).Cast<XmlNode>()
                                              .Where(x => x.Name != "FlowSwitch.Default" && x.Name != "FlowSwitch.Expression").Select(x => x);

                foreach (var variantNode in variantNodes)
                {
                    var key = variantNode.Attributes["x:Key"].Value;
                    // In a string switch the key becomes a C# verbatim literal with inner quotes
                    // doubled: Yes gives @"Yes", and a"b gives @"a""b". In other switches the key
                    // is kept as written, so 3 stays 3.
                    flowSwitch.Variants.Add(isString ? "@\"" + key.Replace("\"", "\"\"") + "\"" : key, variantNode.Attributes["x:Name"].Value);
                }

                FlowNodes.Add(flowSwitch);
            }
        }
        /// <summary>
        /// Returns true only when the node has an x:Name that no entry in this instance's FlowNodes
        /// already uses as its Id.
        /// </summary>
        private bool Checknode( XmlNode node, UIPathFlowchart uIPathFlowchart)
        {
            var nodeAtrName = node.Attributes["x:Name"];
            if(nodeAtrName == null) { return false; }
            var isExist =  FlowNodes.Any(x => x.Id == nodeAtrName.Value);
            if (isExist) { return false;}
            return true;

        }

        public override ContainerType ContainerType => ContainerType.Flowchart;

        public string IdRef { get; set; }

        /// <summary>
        /// Replaced by the parsed list when Flowchart.Variables exists, otherwise it keeps the
        /// constructor's empty list.
        /// </summary>
        public List<UIPathArgument> Variables { get; private set; }

        public string StartNodeId { get; set; }

        /// <summary>
        /// Holds only this flowchart's nodes, grouped as steps, decisions, then switches.
        /// Successors are stored as ids that match another node's Id.
        /// </summary>
        public List<UIPathFlowNode> FlowNodes { get; set; }

        /// <summary>
        /// Both lists start empty, so the Count and Any calls made during parsing work before
        /// anything is added.
        /// </summary>
        public UIPathFlowchart()
        {
            Variables = new List<UIPathArgument>();
            FlowNodes = new List<UIPathFlowNode>();
        }
    }
}
