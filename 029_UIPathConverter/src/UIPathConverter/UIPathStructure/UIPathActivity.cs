using System.Xml;
using UIPathConverter.UIPathStructure.Enums;
using WWFConverter.EVVIVIO_Converter;
using WWFConverter.UIPathParser.ParsingResult;

namespace UIPathConverter.UIPathStructure
{
    /// <summary>
    /// Any activity other than a sequence, flowchart or state machine: its attributes, its
    /// In/Out arguments and the activities nested in it.
    /// </summary>
    public class UIPathActivity : UIPathActivityContainer
    {
        public override ContainerType ContainerType => ContainerType.Activity;

        /// <summary>
        /// The element name with its prefix, e.g. "Assign" or "ui:CommentOut".
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Attributes by name; bracketed Visual Basic expressions are already in C#.
        /// </summary>
        public Dictionary<string, string> Parameters { get; } = new Dictionary<string, string>();

        public List<UIPathArgument> InArguments { get; } = new List<UIPathArgument>();

        public List<UIPathArgument> OutArguments { get; } = new List<UIPathArgument>();

        public List<UIPathActivityContainer> InnerActivities { get; } = new List<UIPathActivityContainer>();

        internal static async Task<UIPathActivity> ParseAsync(XmlNode node, XmlNamespaceManager namespaceManager, List<string> ignoredNodeNames, AbstractParsingResult parsingResult)
        {
            var activity = new UIPathActivity
            {
                Name = node.Name,
                DisplayName = node.Attributes["DisplayName"]?.Value,
                AnnotationText = node.Attributes["sap2010:Annotation.AnnotationText"]?.Value
            };
            parsingResult.Settings.Logger?.Info("ACTIVITY: " + activity.Name);

            foreach (XmlAttribute attribute in node.Attributes)
                activity.Parameters[attribute.Name] = await UIPathArgument.TranslateAsync(attribute.Value, parsingResult);

            foreach (XmlNode child in node.ChildNodes)
            {
                if (child is not XmlElement || ignoredNodeNames.Contains(child.Name))
                    continue;
                if (!child.LocalName.Contains('.'))
                {
                    activity.InnerActivities.Add(await ParseActivityAsync(child, namespaceManager, new List<string>(), parsingResult));
                    continue;
                }
                // Only the activity's own property elements (Assign.To, If.Then) are read;
                // attached ones such as the designer's view state are skipped.
                if (!child.LocalName.StartsWith(node.LocalName + "."))
                    continue;
                var propertyName = child.LocalName.Substring(node.LocalName.Length + 1);
                foreach (XmlNode value in child.ChildNodes)
                {
                    if (value is XmlText)
                        activity.Parameters[propertyName] = await UIPathArgument.TranslateAsync(value.Value, parsingResult);
                    else if (value.LocalName is "InArgument" or "InOutArgument")
                        activity.InArguments.Add(await UIPathArgument.ParseActivityArgumentAsync(propertyName, value, namespaceManager, parsingResult));
                    else if (value.LocalName == "OutArgument")
                        activity.OutArguments.Add(await UIPathArgument.ParseActivityArgumentAsync(propertyName, value, namespaceManager, parsingResult));
                    else if (value is XmlElement)
                    {
                        // An ActivityAction wraps its handler activity.
                        var inner = value.LocalName == "ActivityAction"
                            ? await ParseInnerContainersAsync(value, namespaceManager, parsingResult)
                            : new List<UIPathActivityContainer> { await ParseActivityAsync(value, namespaceManager, new List<string>(), parsingResult) };
                        inner.ForEach(x => x.OwnerProperty = propertyName);
                        activity.InnerActivities.AddRange(inner);
                    }
                }
            }

            return activity;
        }
    }
}
