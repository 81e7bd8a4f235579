namespace VALVINOR.Logic.Steps.Events
{
    /// <summary>
    /// A step together with where it sat when it was added or removed.
    /// </summary>
    public class ManipulatedStep
    {
        public ManipulatedStep(AbstractStep step)
        {
            Step = step;
            Parent = step.Parent;
            Index = step.Parent == null ? -1 : step.Index;
        }

        public AbstractStep Step { get; }

        public AbstractStep Parent { get; }

        public int Index { get; }
    }
}
