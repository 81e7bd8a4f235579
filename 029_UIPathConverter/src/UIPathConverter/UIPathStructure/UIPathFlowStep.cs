/*
 * A flowchart step: the activity it wraps, plus the x:Name of the following node, or null when
 * none is given.
 */
using UIPathConverter.UIPathStructure.Enums;

namespace UIPathConverter.UIPathStructure
{
    internal class UIPathFlowStep : UIPathFlowNode
    {
        public override FlowNodeType FlowNodeType => FlowNodeType.Step;

        public UIPathActivityContainer ActivityContainer { get; set; }

        public string NextStepId { get; set; }
    }
}
