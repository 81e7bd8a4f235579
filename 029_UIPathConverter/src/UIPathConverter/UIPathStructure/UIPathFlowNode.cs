/*
 * Base for parsed flowchart nodes: Id holds the node's x:Name, and FlowNodeType tells the
 * subclasses apart.
 */
using UIPathConverter.UIPathStructure.Enums;

namespace UIPathConverter.UIPathStructure
{
    public abstract class UIPathFlowNode
    {
        public string Id { get; internal set; }
        public abstract FlowNodeType FlowNodeType { get; }

        public string AnnotationText { get; internal set; }
    }
}
