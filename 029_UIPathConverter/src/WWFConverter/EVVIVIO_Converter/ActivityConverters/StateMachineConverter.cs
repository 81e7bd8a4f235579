using VALVINOR;
using VALVINOR.BaseActivities;
using VALVINOR.Core.Base;
using VALVINOR.Logic;
using WWFConverter.UIPathStructure;

namespace WWFConverter.EVVIVIO_Converter.ActivityConverters
{
    /// <summary>
    /// A state machine becomes a run of states, the initial one first. Each state opens with a
    /// comment step, then its entry activity, then its transitions: an If per conditional one (an
    /// unconditional one directly), each running its action and jumping to the target state's
    /// comment step.
    /// </summary>
    internal static class StateMachineConverter
    {
        internal static void Convert(ScriptBuilder scriptBuilder, UIPathFlowStateMachine stateMachine, ConverterSettings settings)
        {
            settings.Logger?.Info("STEP: StateMachine: " + (stateMachine.DisplayName ?? "< empty >"));
            if (stateMachine.Variables.Count > 0)
                EVVIVIOConverter.ConvertVariables(scriptBuilder, stateMachine.Variables, settings);

            var stateStepIds = new Dictionary<string, string>();
            var jumps = new List<(AbstractStep Step, string TargetStateId)>();
            foreach (var state in stateMachine.FlowStates.OrderBy(s => s.Id != stateMachine.InitialState))
            {
                scriptBuilder.WithStep<Comment>().SetName("STATE: " + state.Name +
                    (string.IsNullOrWhiteSpace(state.AnnotationText) ? "" : Environment.NewLine + state.AnnotationText));
                stateStepIds.TryAdd(state.Id, scriptBuilder.GetCurrentStepID());
                EVVIVIOConverter.ConvertStep(scriptBuilder, state.ActivityContainer, settings);

                foreach (var transition in state.Transitions)
                {
                    Action<ScriptBuilder> take = x =>
                    {
                        EVVIVIOConverter.ConvertStep(x, transition.ActivityContainerAction, settings);
                        x.WithStep<GoToStep>();
                        jumps.Add((x.GetCurrentStep(), transition.TargetStateId));
                    };
                    if (string.IsNullOrWhiteSpace(transition.Condition))
                        take(scriptBuilder);
                    else
                        scriptBuilder.If(transition.Condition).SetName(transition.Name).Do(take);
                }

                // With no unconditional transition (a final state, or no condition holding) the
                // script ends here instead of running into the next state.
                if (state.Transitions.All(t => !string.IsNullOrWhiteSpace(t.Condition)))
                    scriptBuilder.WithStep<Return>();
            }

            // A jump may lead to a state written after it, so targets are set once all are written.
            foreach (var (step, targetStateId) in jumps)
            {
                if (stateStepIds.TryGetValue(targetStateId, out var id))
                    step.SetPropertyValue("GUID", id);
            }
        }
    }
}
