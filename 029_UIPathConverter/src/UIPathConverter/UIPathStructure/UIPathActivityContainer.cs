using System.Xml;
using UIPathConverter.UIPathStructure.Enums;
using WWFConverter.UIPathParser.ParsingResult;
using WWFConverter.UIPathStructure;

namespace UIPathConverter.UIPathStructure
{
    /// <summary>
    /// Base of everything a workflow holds: sequences, flowcharts, state machines and activities.
    /// </summary>
    public abstract class UIPathActivityContainer
    {
        public abstract ContainerType ContainerType { get; }

        public string DisplayName { get; internal set; }

        public string AnnotationText { get; internal set; }

        /// <summary>
        /// The property element of the parent activity this one was read from, e.g. "Then" for
        /// If.Then; null for a direct child.
        /// </summary>
        internal string OwnerProperty { get; set; }

        /// <summary>
        /// Parses one element by its name: Sequence, Flowchart and StateMachine get their own
        /// parsers, anything else is an activity. Child elements named in ignoredNodeNames are
        /// left out of an activity.
        /// </summary>
        internal static async Task<UIPathActivityContainer> ParseActivityAsync(XmlNode node, XmlNamespaceManager namespaceManager, List<string> ignoredNodeNames, AbstractParsingResult parsingResult)
        {
            switch (node.Name)
            {
                case "Sequence":
                    return await UIPathSequence.ParseUIPathSequenceAsync(node, namespaceManager, parsingResult);
                case "Flowchart":
                    return await UIPathFlowchart.ParseUIPathFlowChartAsync(node, namespaceManager, parsingResult);
                case "StateMachine":
                    return await UIPathFlowStateMachine.ParseUIPathFlowChartAsync(node, namespaceManager, parsingResult);
                default:
                    return await UIPathActivity.ParseAsync(node, namespaceManager, ignoredNodeNames, parsingResult);
            }
        }

        /// <summary>
        /// Parses the child elements of a container that are activities; property elements (names
        /// with a dot, such as Sequence.Variables or view state) are skipped.
        /// </summary>
        internal static async Task<List<UIPathActivityContainer>> ParseInnerContainersAsync(XmlNode node, XmlNamespaceManager namespaceManager, AbstractParsingResult parsingResult)
        {
            var result = new List<UIPathActivityContainer>();
            foreach (XmlNode child in node.ChildNodes)
            {
                if (child is XmlElement && !child.LocalName.Contains('.'))
                    result.Add(await ParseActivityAsync(child, namespaceManager, new List<string>(), parsingResult));
            }
            return result;
        }
    }
}
