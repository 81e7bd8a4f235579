using UIPathConverter.UIPathStructure;

namespace WWFConverter.UIPathStructure
{
    /// <summary>
    /// A transition of a state machine state: taken when Condition holds (always when empty), runs
    /// its action and moves to the state TargetStateId.
    /// </summary>
    internal class UIPathTransition
    {
        public string Name { get; set; }

        public string Condition { get; set; }

        public UIPathActivityContainer ActivityContainerAction { get; set; }

        public string TargetStateId { get; set; }
    }
}
