/*
 * Event arguments for several step manipulations reported as one complex change. The constructor
 * collects the steps from every inner event into one array, so Steps lists them all in order. The
 * inner events stay available unchanged.
 */
namespace VALVINOR.Logic.Steps;

/// <summary>
/// This event args used to notify about complex manipulation
/// </summary>
public class ComplexStepManipulationEventArgs : StepManipulationEventArgs
{
    private readonly AbstractStep[] _steps;

    public ComplexStepManipulationEventArgs(IEnumerable<StepManipulationEventArgs> simpleStepManipulationEventArgs)
    {
        // Flattened once at construction; later changes to the inner events' step arrays are not
        // reflected.
        _steps = simpleStepManipulationEventArgs.SelectMany(x => x.Steps).ToArray();

        SimpleStepManipulationEventArgs = simpleStepManipulationEventArgs;
    }

    /// <summary>
    /// The sequence as passed in; a lazy sequence is enumerated again each time it is read.
    /// </summary>
    public IEnumerable<StepManipulationEventArgs> SimpleStepManipulationEventArgs { get; }

    public override StepManipulationType ManipulationType => StepManipulationType.Complex;

    public override AbstractStep[] Steps => _steps;
}
