using UIPathConverter.UIPathStructure;
using UIPathConverter.UIPathStructure.Enums;

namespace WWFConverter.UIPathStructure
{
    /// <summary>
    /// A multi-way branch of a flowchart: each case key leads to the id of a node.
    /// </summary>
    public class UIPathFlowSwitch : UIPathFlowNode
    {
        public override FlowNodeType FlowNodeType => FlowNodeType.Switch;

        public string Name { get; set; }

        public string Expression { get; set; }

        /// <summary>
        /// Case key ("default" for the default case) to the id of the node it leads to.
        /// </summary>
        public Dictionary<string, string> Variants { get; set; } = new Dictionary<string, string>();

        /// <summary>
        /// The node where the cases meet again; null when they do not.
        /// </summary>
        public string NextStep { get; set; }

        /// <summary>
        /// The nodes of each case up to the meeting node, filled by the flowchart converter.
        /// </summary>
        public Dictionary<string, List<UIPathFlowNode>> ChildrenNodes { get; set; } = new Dictionary<string, List<UIPathFlowNode>>();
    }
}
