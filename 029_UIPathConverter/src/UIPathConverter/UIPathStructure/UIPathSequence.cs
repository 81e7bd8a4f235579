/*
 * Models a Sequence activity and parses it from its XAML element into a display name, an
 * annotation, the declared variables and the ordered child containers. For VisualBasic projects,
 * the sequence's variables are added to the translator preamble before the children are parsed, so
 * that expressions inside can refer to them. The Sequence element's own attributes are then copied
 * into the first child's Parameters when that child is a UIPathActivity.
 */
using System.Xml;
using UIPathConverter.UIPathStructure.Enums;
using UIPathConverter.UIPathStructure;
using WWFConverter.EVVIVIO_Converter;
using WWFConverter.UIPathParser.ParsingResult;

namespace UIPathConverter.UIPathStructure
{
    /// <summary>
    /// Последовательность активностей
    /// </summary>
    internal class UIPathSequence : UIPathActivityContainer
    {
        public override ContainerType ContainerType => ContainerType.Sequence;

        public string? IdRef { get; private set; }

        public List<UIPathArgument> Variables { get; private set; }

        public List<UIPathActivityContainer> Activities { get; private set; }

        public UIPathSequence()
        {
            Variables = new List<UIPathArgument>();
            Activities = new List<UIPathActivityContainer>();
        }


        internal static async Task<UIPathSequence> ParseUIPathSequenceAsync(XmlNode sequenceNode, XmlNamespaceManager namespaceManager, AbstractParsingResult parsingResult)
        {
            var logger = parsingResult.Settings.Logger;
            var expressionLanguage = parsingResult.Settings.ExpressionLanguage;

            var sequence = new UIPathSequence();

            XmlAttribute? attr = sequenceNode.Attributes["DisplayName"];
            if (attr != null) { sequence.DisplayName = attr.Value; }

            attr = sequenceNode.Attributes["sap2010:Annotation.AnnotationText"];
            if (attr != null) { sequence.AnnotationText = attr.Value; }

            // Variables must be parsed and registered before ParseInnerContainersAsync runs,
            // because the children's expressions are translated during that call. Without a
            // Sequence.Variables element, the list stays empty.
            XmlNode? nodeVariables = sequenceNode.SelectSingleNode("a:Sequence.Variables", namespaceManager);
            if (nodeVariables != null)
            {
                sequence.Variables = await UIPathArgument.ParseVariablesAsync(nodeVariables.ChildNodes, namespaceManager, parsingResult);
                if (expressionLanguage == ExpressionLanguage.VisualBasic)
                {
                    VisualBasicToCSharpExpressionTranslator.AddContainerVariablesToPreamble(sequence.Variables);
                }
            }

            logger?.Info("SEQUENCE" + Environment.NewLine
                                    + "  DisplayName: " + (sequence.DisplayName ?? " < empty > ") + Environment.NewLine
                                    + "  Annotation: " + (sequence.AnnotationText ?? "<empty>") + Environment.NewLine
                                    + $"  Variables: {sequence.Variables.Count}");

            var innerActivities = await UIPathActivityContainer.ParseInnerContainersAsync(sequenceNode, namespaceManager, parsingResult);

            // Copies each attribute of the Sequence element onto the first inner activity, keyed
            // by qualified name, only when that key is absent there. For example, if both carry
            // DisplayName, the activity keeps its own value, while other attributes the activity
            // lacks are added. Nothing is copied when the first child is not a UIPathActivity or
            // there are no children.
            foreach (XmlAttribute sequenceAttribute in sequenceNode.Attributes)
            {
                if (innerActivities.Count > 0)
                {
                    if (innerActivities[0] is UIPathActivity)
                    {
                        if ((innerActivities[0] as UIPathActivity) != null)
                        {
                            if (!((innerActivities[0] as UIPathActivity)?.Parameters.ContainsKey(sequenceAttribute.Name)).GetValueOrDefault())
                                (innerActivities[0] as UIPathActivity)?.Parameters.Add(sequenceAttribute.Name, sequenceAttribute.Value);
                        }
                    }
                }
            }

            sequence.Activities.AddRange(innerActivities);

            return sequence;
        }
    }
}
