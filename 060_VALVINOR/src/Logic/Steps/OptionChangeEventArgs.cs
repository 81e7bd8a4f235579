namespace VALVINOR.Logic.Steps
{
    public class OptionChangeEventArgs : StepManipulationEventArgs
    {
        public AbstractStep Step { get; set; }

        public int OldOptionValue { get; set; }

        public int NewOptionValue { get; set; }

        public override StepManipulationType ManipulationType => StepManipulationType.OptionChanged;

        public override AbstractStep[] Steps => new[] { Step };
    }
}
