using System.Collections.Generic;
using System.Linq;
using VALVINOR.Logic.Steps.Events;

namespace VALVINOR.Logic.Steps
{
    public class AddStepsEventArgs : StepManipulationEventArgs
    {
        public List<ManipulatedStep> ManipulatedSteps { get; set; } = new List<ManipulatedStep>();

        public override StepManipulationType ManipulationType => StepManipulationType.Add;

        public override AbstractStep[] Steps => ManipulatedSteps.Select(x => x.Step).ToArray();
    }
}
