using System.Collections.Generic;
using System.Linq;
using VALVINOR.Logic.Steps.Events;

namespace VALVINOR.Logic.Steps
{
    public class DeleteStepsEventArgs : StepManipulationEventArgs
    {
        public List<ManipulatedStep> DeletededSteps { get; set; } = new List<ManipulatedStep>();

        public override StepManipulationType ManipulationType => StepManipulationType.Delete;

        public override AbstractStep[] Steps => DeletededSteps.Select(x => x.Step).ToArray();
    }
}
