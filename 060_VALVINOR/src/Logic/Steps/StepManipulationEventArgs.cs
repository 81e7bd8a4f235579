using System;

namespace VALVINOR.Logic.Steps
{
    /// <summary>
    /// A change to a script tree, raised at the root step (undo/redo and views listen there).
    /// </summary>
    public abstract class StepManipulationEventArgs : EventArgs
    {
        public abstract StepManipulationType ManipulationType { get; }

        /// <summary> The steps the change touched. </summary>
        public abstract AbstractStep[] Steps { get; }

        /// <summary> False for changes made as part of a larger one, so they are not recorded on their own. </summary>
        public bool IsGlobalEvent { get; set; } = true;
    }
}
