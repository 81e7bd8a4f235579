/*
 * A two-way flowchart branch. Condition holds the expression text, translated to C# for Visual
 * Basic projects. TrueNodeId and FalseNodeId hold the x:Name of each target, read from a reference
 * or from an inline node.
 */
using System.Collections.Generic;
using UIPathConverter.UIPathStructure.Enums;
using WWFConverter.UIPathStructure;

namespace UIPathConverter.UIPathStructure
{
    public class UIPathFlowDecision : UIPathFlowNode
    {
        public override FlowNodeType FlowNodeType => FlowNodeType.Decision;

        public string Condition { get; set; }

        public string TrueNodeId { get; set; }

        public string FalseNodeId { get; set; }

        public string Name { get; set; }
        public string NextStep {  get; set; }

        public List<UIPathFlowNode> TrueChildren { get; set; } = new List<UIPathFlowNode>();
        public List<UIPathFlowNode> FalseChildren { get; set; } = new List<UIPathFlowNode>();
    }
}
