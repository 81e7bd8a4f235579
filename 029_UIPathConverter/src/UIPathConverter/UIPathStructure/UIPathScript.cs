/*
 * Parses one UiPath workflow XAML file into a UIPathScript holding its class name, in-scope XML
 * namespaces, imported namespaces and references, arguments and one root activity container. The
 * root container is chosen by whether the root element directly holds a Sequence, a Flowchart or a
 * StateMachine, with a generic fallback otherwise. For VisualBasic projects, the shared expression
 * translator is initialized with the script's namespaces and arguments before any container is
 * parsed. GetStats and GetAllSteps later walk the container tree depth-first to count steps and
 * measure how many have a registered converter.
 */
using NLog;
using System.Collections.Generic;
using System.Xml;
using UIPathConverter.UIPathStructure.Enums;
using UIPathConverter.UIPathStructure;
using WWFConverter.EVVIVIO_Converter;
using WWFConverter.EVVIVIO_Converter.ActivityConverters;
using WWFConverter.UIPathParser.ParsingResult;
using WWFConverter.UIPathStructure;
using System.Xml.XPath;
using Properties = WWFConverter.Properties;

namespace UIPathConverter.UIPathStructure
{
    /// <summary>
    /// Представляет сценарий UiPath и содержит информацию об его структуре
    /// </summary>
    public class UIPathScript
    {
        private bool addCommentStape;
        internal string FilePath { get; private set; }
        internal string Name { get; private set; }
        /// <summary>
        /// Maps each prefix to its namespace URI, as declared in scope at the root element.
        /// </summary>
        internal Dictionary<string, string> XmlNamespaces { get; private set; }
        internal List<string> NamespacesForImplementation { get; private set; }
        internal List<string> ReferencesForImplementation { get; private set; }
        internal List<UIPathArgument> Arguments { get; private set; }
        /// <summary>
        /// Stays null when no container element is recognised or when the chosen parser throws,
        /// because those exceptions are logged and swallowed.
        /// </summary>
        internal UIPathActivityContainer? ActivityContainer { get; private set; }

        /// <summary>
        /// Loads the whole file with XmlDocument.Load, which throws on a missing file or malformed
        /// XML before anything is logged as parsed. It then fills imports, references and
        /// arguments, prepares the translator, and only then parses the root container. That order
        /// matters because container parsing relies on the translator state set up here.
        /// </summary>
        internal static async Task<UIPathScript> ParseAsync(string path, AbstractParsingResult parsingResult)
        {
            var logger = parsingResult.Settings.Logger;
            var expressionLanguage = parsingResult.Settings.ExpressionLanguage;

            logger?.Info("##Start script parsing: " + path);
            var xmlDoc = new XmlDocument();
            xmlDoc.Load(path);

            // GetAttribute returns an empty string when the root has no x:Class attribute, so Name
            // is then empty rather than null.
            string className = xmlDoc.DocumentElement.GetAttribute("x:Class");

            var script = new UIPathScript()
            {
                Name = className,
                FilePath = path
            };

            var navigator = xmlDoc.CreateNavigator();
            // Moves the navigator onto the root element, so that GetNamespacesInScope sees the
            // xmlns declarations made there.
            navigator.MoveToFollowing(XPathNodeType.Element);

            script.XmlNamespaces = new Dictionary<string, string>(navigator.GetNamespacesInScope(XmlNamespaceScope.All));

            XmlNamespaceManager namespaceManager = new XmlNamespaceManager(xmlDoc.NameTable);

            // The file's own prefixes are registered first, and the fixed prefixes below are added
            // after them. AddNamespace replaces a prefix already in scope, so the XPath queries
            // here always use these fixed URIs for a, x, uix, ui and mva, whatever the file binds
            // them to.
            foreach (var ns in script.XmlNamespaces)
            {
                namespaceManager.AddNamespace(ns.Key, ns.Value);
            }

            namespaceManager.AddNamespace("a", "http://schemas.microsoft.com/netfx/2009/xaml/activities");
            namespaceManager.AddNamespace("x", "http://schemas.microsoft.com/winfx/2006/xaml");
            namespaceManager.AddNamespace("uix", "http://schemas.uipath.com/workflow/activities/uix");
            namespaceManager.AddNamespace("ui", "http://schemas.uipath.com/workflow/activities");
            namespaceManager.AddNamespace("mva", "clr-namespace:Microsoft.VisualBasic.Activities;assembly=System.Activities");

            // Takes the grandchildren of the NamespacesForImplementation element, that is, each
            // item inside its collection element, and keeps only their text.
            foreach (XmlNode namespaceNode in xmlDoc.DocumentElement.SelectNodes("a:TextExpression.NamespacesForImplementation/*/*", namespaceManager))
            {
                script.NamespacesForImplementation.Add(namespaceNode.InnerText);
            }

            foreach (XmlNode referenceNode in xmlDoc.DocumentElement.SelectNodes("a:TextExpression.ReferencesForImplementation/*/*", namespaceManager))
            {
                script.ReferencesForImplementation.Add(referenceNode.InnerText);
            }

            var arguments = xmlDoc.DocumentElement.SelectNodes("x:Members/x:Property", namespaceManager);
            script.Arguments.AddRange(await UIPathArgument.ParseScriptArgumentsAsync(arguments, namespaceManager, parsingResult));
            logger?.Info($"Script arguments parsed: {script.Arguments.Count} items");

            // The translator must know the imported namespaces and arguments before any container is
            // parsed, because the container parsers translate expressions as they go.
            if (expressionLanguage == ExpressionLanguage.VisualBasic)
            {
                VisualBasicToCSharpExpressionTranslator.Initialize(script.NamespacesForImplementation, script.Arguments);
                // Argument defaults are translated as variable defaults are, once the arguments are known.
                foreach (var argument in script.Arguments)
                    argument.DefaultValue = await UIPathArgument.TranslateAsync(argument.DefaultValue, parsingResult);
            }

            // Only a Sequence, Flowchart or StateMachine that is a direct child of the root
            // Activity is looked for. When more than one exists, Sequence wins over Flowchart, and
            // Flowchart wins over StateMachine.
            XmlNode? node = xmlDoc.SelectSingleNode("a:Activity/a:Sequence", namespaceManager);
            XmlNode? nodeFlowChart = xmlDoc.SelectSingleNode("a:Activity/a:Flowchart", namespaceManager);
            XmlNode? nodeStateMachine = xmlDoc.SelectSingleNode("a:Activity/a:StateMachine", namespaceManager);

            if (node != null)
            {
                try
                {
                    logger?.Info("Script type is: SEQUENCE");
                    script.ActivityContainer = await UIPathSequence.ParseUIPathSequenceAsync(node, namespaceManager, parsingResult);
                } catch (Exception ex)
                {
                    logger?.Error(ex, "Error analize sequence");
                }
                
            }
            else if (nodeFlowChart != null)
            {
                try
                {
                    logger?.Info("Script type is: FLOWCHART");
                    script.ActivityContainer = await UIPathFlowchart.ParseUIPathFlowChartAsync(nodeFlowChart, namespaceManager, parsingResult);
                } catch (Exception ex)
                {
                    logger?.Error(ex, "Error analize flowChart");
                }
            }
            else if (nodeStateMachine != null)
            {
                try
                {
                    logger?.Info("Script type is: STATEMACHINE");
                    script.ActivityContainer = await UIPathFlowStateMachine.ParseUIPathFlowChartAsync(nodeStateMachine, namespaceManager, parsingResult);
                } catch (Exception ex)
                {
                    logger?.Error(ex, "Error analize stateMachine");
                }
            }
            else if (node == null && nodeFlowChart == null && nodeStateMachine == null)
            {
                // The fallback parses the last child of the document's last node, which is the
                // root element unless something follows it. This is reached when the root holds
                // none of the three known containers, and it is logged as a sequence whatever the
                // element is.
                if (xmlDoc.LastChild != null && xmlDoc.LastChild.LastChild != null)
                {
                    try
                    {
                        logger?.Info("Script type is: SEQUENCE");
                        script.ActivityContainer = await UIPathActivityContainer.ParseActivityAsync(xmlDoc.LastChild.LastChild, namespaceManager, new List<string>() { "Sequence.Variables", "sap:WorkflowViewStateService.ViewState", "ActivityAction.Argument" }, parsingResult);
                    }
                    catch (Exception ex)
                    {
                        logger?.Error(ex, "Error analize sequence");
                    }
                }
                
            }
            else
            {
                logger?.Info("Script type is: UNDEFINED");
            }

            logger?.Info("##End script parsing: " + path);

            return script;
        }

        private UIPathScript()
        {
            Arguments = new List<UIPathArgument>();
            NamespacesForImplementation = new List<string>();
            ReferencesForImplementation = new List<string>();
        }

        /// <summary>
        /// Builds the per-script summary from a fresh step list. A step counts as supported when it
        /// is not a UIPathActivity, such as a sequence, flowchart or state machine, or when some
        /// registered converter has a UIPathKeyword equal to the activity's Name.
        /// </summary>
        internal IReadOnlyDictionary<string, string> GetStats(bool addCommentStape)
        {
            var allSteps = GetAllSteps(addCommentStape);

            Dictionary<string, string> generalStats = new Dictionary<string, string>()
            {
                    [Properties.Resources.ScriptName] = Name,
                    [Properties.Resources.ScriptPath] = FilePath,
                    [Properties.Resources.Description] = ActivityContainer?.AnnotationText ?? "",
                    [Properties.Resources.Arguments] = $"{Arguments.Count} ({Properties.Resources.Piece})",
                    [Properties.Resources.ScriptType] = ActivityContainer?.ContainerType.ToString() ?? Properties.Resources.NotDefined,
                    [Properties.Resources.StepCount] = allSteps.Count.ToString(),
            };

            var supportedSteps = allSteps
                .Where(container => container is not UIPathActivity activity || ActivityConverter.AvailableConverters.Any(x => x.UIPathKeyword == activity.Name))
                .ToList();
            // For example, 7 supported steps out of 10 give "70% (7 … 10)", with the StepFrom text
            // between the numbers. When ActivityContainer is null, there are no steps and the
            // ratio is 0/0, which is NaN.
            generalStats[Properties.Resources.CanConvert] = $"{((double)supportedSteps.Count() / allSteps.Count).ToString("P0")} ({supportedSteps.Count()} {Properties.Resources.StepFrom} {allSteps.Count})";

            return generalStats;
        }

        internal List<UIPathActivityContainer> GetAllSteps(bool addCommentStape)
        {
            var allSteps = new List<UIPathActivityContainer>();

            CalculateSteps(allSteps, ActivityContainer, addCommentStape);

            return allSteps;
        }

        /// <summary>
        /// Pre-order walk: each container is added before its children. A ui:CommentOut activity is
        /// dropped together with its whole subtree unless addCommentStape is true. State machines
        /// contribute each state's entry container, then each transition's action, and null
        /// containers are ignored at the top of the call.
        /// </summary>
        private void CalculateSteps(List<UIPathActivityContainer> allSteps, UIPathActivityContainer? container, bool addCommentStape)
        {
            if (container == null) return;
            if (!addCommentStape && container is UIPathActivity activity
                && activity.Name == "ui:CommentOut") return;

            allSteps.Add(container);

            if (container is UIPathSequence sequence)
            {
                foreach (var item in sequence.Activities)
                {
                    CalculateSteps(allSteps, item, addCommentStape);
                }
            }
            else if (container is UIPathActivity activityContainer)
            {
                foreach (var item in activityContainer.InnerActivities)
                {
                    CalculateSteps(allSteps, item, addCommentStape);
                }
            }
            else if (container is UIPathFlowStateMachine stateMachine)
            {
                foreach (var item in stateMachine.FlowStates)
                {
                    CalculateSteps(allSteps, item.ActivityContainer, addCommentStape);
                    foreach (var transition in item.Transitions)
                    {
                        CalculateSteps(allSteps, transition.ActivityContainerAction, addCommentStape);
                    }
                }
            }
            else if (container is UIPathFlowchart flowchart)
            {
                // Only UIPathFlowStep nodes are followed inside a flowchart, so other flow node
                // kinds add no steps of their own.
                foreach (var item in flowchart.FlowNodes)
                {
                    if (item is UIPathFlowStep step)
                    {
                        CalculateSteps(allSteps, step.ActivityContainer, addCommentStape);
                    }
                }
            }
        }
    }
}
