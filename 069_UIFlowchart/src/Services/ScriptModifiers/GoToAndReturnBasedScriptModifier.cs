/*
 * Rewrites the script when a user attaches or detaches an arrow, so that the slot after the start
 * node's step holds a GoToStep to the arrow's target, or a ReturnFromContainer once the arrow is
 * gone. ModifyScriptToMatchArrow gets the slot from the virtual GetGoToStepPosition or
 * GetReturnStepPosition. It then calls SetGoToStepAt, SetReturnStepAt or
 * DeleteNextGoToOrReturnStep, which add, insert, remove or retarget steps through shared helpers.
 * Each helper puts the step's id on the arrows generator's ignore list and records an event in a
 * list that is cleared when a call starts and raised as one batch when it ends.
 */
namespace UI.Flowchart.Services.ScriptModifiers
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using VALVINOR.BaseActivities;
    using VALVINOR.Core;
    using VALVINOR.Core.Base;
    using VALVINOR.Logic;
    using VALVINOR.Logic.Steps;
    using VALVINOR.Logic.Steps.Events;
    using UI.Flowchart.Enums;
    using UI.Flowchart.Models;
    using UI.Flowchart.ViewModels.Connectors.NodeConnectors;
    using UI.Flowchart.ViewModels.StepNodes;
    using UI.Flowchart.ViewModels.StepNodes.Containers;

    internal class GoToAndReturnBasedScriptModifier<TNodeConnectorViewModel> : NodeConnectorScriptModifier<TNodeConnectorViewModel>
        where TNodeConnectorViewModel : NodeConnectorViewModel
    {
        /// <summary>
        /// Holds the edits of the current ModifyScriptToMatchArrow call only; clearing it at the
        /// start keeps earlier calls' events from being raised again.
        /// </summary>
        private readonly List<StepManipulationEventArgs> _stepManipulationEventArgs;

        internal GoToAndReturnBasedScriptModifier(NodeViewModel node) : base(node)
        {
            _stepManipulationEventArgs = new List<StepManipulationEventArgs>();
        }

        private protected override void ModifyScriptToMatchArrow(NodeViewModel startNode, NodeViewModel endNode)
        {
            _stepManipulationEventArgs.Clear();

            // A null endNode means the arrow was detached, as passed by the base class on detach.
            if (null == endNode)
            {
                var stepPosition = GetReturnStepPosition(startNode);

                if (null == stepPosition || null == startNode)
                {
                    return;
                }

                // When the slot is reported as last in its parent and the start node has no output
                // connections left, any trailing GoTo or Return is removed instead of a Return
                // being written.
                if (stepPosition.IsLastInParent && 0 == startNode.OutputConnections.Count)
                {
                    DeleteNextGoToOrReturnStep(stepPosition);
                    return;
                }

                SetReturnStepAt(stepPosition);
            }
            else
            {
                var targetStepPosition = GetGoToStepPosition(startNode);

                // The target step's Id is needed as the GoTo target, so a target node without a
                // step changes nothing.
                if (null == targetStepPosition || null == endNode.Step)
                {
                    return;
                }

                SetGoToStepAt(targetStepPosition, endNode.Step);
            }

            // When no edit was made, for example because the slot already held the target, no
            // event is raised.
            if (0 < _stepManipulationEventArgs.Count)
            {
                // All recorded edits go out as one global event on the root node's step; without a
                // root step nothing is raised.
                var complexStepManipulationEventArgs = new ComplexStepManipulationEventArgs(_stepManipulationEventArgs) { IsGlobalEvent = true };
                _node.Flowchart.RootNode?.Step?.RaiseComplexStepManipulationEvent(complexStepManipulationEventArgs);
            }
        }

        /// <summary>
        /// Leaves the script as it is when the slot is past the end of the parent, does not hold an
        /// ExecutableStep, or already holds a Return. A GoToStep in the slot is removed first so
        /// the Return replaces it. Any other step is pushed one index down by the insert.
        /// </summary>
        private void SetReturnStepAt(StepPosition stepPosition)
        {
            AbstractStep parentStep = stepPosition.ParentStep;
            ExecutableStep stepAtTargetPosition = GetStepAt(stepPosition) as ExecutableStep;

            if (null == stepAtTargetPosition || stepAtTargetPosition.ActivityType == typeof(ReturnFromContainer))
            {
                return;
            }

            if (stepAtTargetPosition.ActivityType == typeof(GoToStep))
            {
                // There is a GoToStep step
                RemoveStep(stepAtTargetPosition);
            }

            AbstractStep step = StepFactory.Create(new ReturnFromContainer());
            InsertStep(parentStep, step, stepPosition.ChildIndex);
        }

        /// <summary>
        /// Cases in order: the slot already holds the target, so nothing is done; the slot is
        /// empty, so a GoTo is appended; a GoTo or Return sits just before the target, so it is
        /// removed; a Return is replaced by a new GoTo; an existing GoTo is retargeted in place;
        /// any other step gets a GoTo inserted before it.
        /// </summary>
        private void SetGoToStepAt(StepPosition stepPosition, AbstractStep arrowTargetStep)
        {
            AbstractStep parentStep = stepPosition.ParentStep;
            string targetGUID = arrowTargetStep.Id;
            ExecutableStep stepAtTargetPosition = GetStepAt(stepPosition) as ExecutableStep;

            // Reference comparison: the arrow points at the step that already follows, so plain
            // order reaches it.
            if (stepAtTargetPosition == arrowTargetStep)
            {
                // Already has the proper target
                return;
            }

            if (null == stepAtTargetPosition)
            {
                // Add GoToStep
                AbstractStep step = StepFactory.Create(new GoToStep() { GUID = targetGUID });
                // GetStepAt returned null, so the slot index is at or past the child count and
                // appending puts the GoTo at the end.
                AddStep(parentStep, step);
                return;
            }

            bool isStepAtTargetPositionGoToStep = stepAtTargetPosition.ActivityType == typeof(GoToStep);
            bool isStepAtTargetPositionReturnFromContainer = stepAtTargetPosition.ActivityType == typeof(ReturnFromContainer);

            // Example: children [A, Return, B], start step A at index 0, slot 1, arrow to B; the
            // step at index 2 is B, so removing the Return lets A fall through to B.
            if (GetStepAt(stepPosition, 1) as ExecutableStep == arrowTargetStep && (isStepAtTargetPositionReturnFromContainer || isStepAtTargetPositionGoToStep))
            {
                RemoveStep(stepAtTargetPosition);
                return;
            }

            if (isStepAtTargetPositionReturnFromContainer)
            {
                // After the Return is removed, control falls to the insert below, which puts a
                // GoTo at the same index.
                RemoveStep(stepAtTargetPosition);
            }
            else if (isStepAtTargetPositionGoToStep)
            {
                SetGoToStepTargetId(stepAtTargetPosition, targetGUID);
                return;
            }

            AbstractStep goToStep = StepFactory.Create(new GoToStep() { GUID = targetGUID });
            InsertStep(parentStep, goToStep, stepPosition.ChildIndex);
        }

        /// <summary>
        /// Only a GoToStep or ReturnFromContainer in the slot is removed; any other step and an
        /// empty slot are left alone.
        /// </summary>
        private void DeleteNextGoToOrReturnStep(StepPosition stepPosition)
        {
            ExecutableStep stepAtTargetPosition = GetStepAt(stepPosition) as ExecutableStep;

            if (null == stepAtTargetPosition)
            {
                return;
            }

            bool isStepAtTargetPositionGoToStep = stepAtTargetPosition.ActivityType == typeof(GoToStep);
            bool isStepAtTargetPositionReturnFromContainer = stepAtTargetPosition.ActivityType == typeof(ReturnFromContainer);

            if (isStepAtTargetPositionGoToStep || isStepAtTargetPositionReturnFromContainer)
            {
                RemoveStep(stepAtTargetPosition);
            }
        }

        /// <summary>
        /// indexAddition 1 gives the step after the slot; an index at or past the child count gives
        /// null.
        /// </summary>
        private AbstractStep GetStepAt(StepPosition stepPosition, int indexAddition = 0)
        {
            AbstractStep parentStep = stepPosition.ParentStep;
            int targetIndex = stepPosition.ChildIndex + indexAddition;

            if (parentStep.Childs.Count <= targetIndex)
            {
                return null;
            }

            return parentStep.Childs[targetIndex];
        }

        /// <summary>
        /// The slot is just after the start step inside its parent container: a step at index 2
        /// gives slot 3. A start node without a step gives slot 0, and one without a parent
        /// container step gives null, so nothing changes.
        /// </summary>
        internal virtual StepPosition GetGoToStepPosition(NodeViewModel startNode)
        {
            AbstractStep parentContainerStep = startNode.ParentContainerNode?.Step;

            if (null == parentContainerStep)
            {
                return null;
            }

            return new StepPosition(parentContainerStep, null != startNode.Step ? startNode.Step.Index + 1 : 0);
        }

        /// <summary>
        /// By default a Return goes in the same slot as a GoTo; subclasses may override either
        /// method.
        /// </summary>
        internal virtual StepPosition GetReturnStepPosition(NodeViewModel startNode)
        {
            return GetGoToStepPosition(startNode);
        }

        /// <summary>
        /// Appends to the end of parentStep, puts the id on the ignore list before the change, and
        /// records an AddStepsEventArgs for the batched event.
        /// </summary>
        private void AddStep(AbstractStep parentStep, AbstractStep childStep)
        {
            _node.ArrowsGenerator?.AddStepIdToIgnoreList(childStep.Id);
            parentStep.Add(childStep, false);
            _stepManipulationEventArgs.Add(new AddStepsEventArgs() { ManipulatedSteps = new List<ManipulatedStep>() { new ManipulatedStep(childStep) } });
        }

        private void InsertStep(AbstractStep parentStep, AbstractStep childStep, int childIndex)
        {
            _node.ArrowsGenerator?.AddStepIdToIgnoreList(childStep.Id);
            parentStep.Insert(childIndex, new[] { childStep }, false);
            _stepManipulationEventArgs.Add(new AddStepsEventArgs() { ManipulatedSteps = new List<ManipulatedStep>() { new ManipulatedStep(childStep) } });
        }

        /// <summary>
        /// The delete event is recorded before the step is deleted through the flowchart's script.
        /// </summary>
        private void RemoveStep(AbstractStep step)
        {
            _stepManipulationEventArgs.Add(new DeleteStepsEventArgs() { DeletededSteps = new List<ManipulatedStep>() { new ManipulatedStep(step) } });
            _node.ArrowsGenerator?.AddStepIdToIgnoreList(step.Id);
            _node.Flowchart.Script?.DeleteSteps(new[] { step }, false);
        }

        /// <summary>
        /// Retargets an existing GoTo through its in-property flagged as the GoTo target selector.
        /// Returns without change if there is no such property or it already equals targetId. The
        /// recorded event keeps the expression and XPath settings unchanged and differs only in
        /// value.
        /// </summary>
        private void SetGoToStepTargetId(ExecutableStep goToStep, string targetId)
        {
            StepPropertyValue goToTargetSelector = goToStep.InPropertyValues.FirstOrDefault(x => x.Property.IsGoToTargetSelector);

            if (null == goToTargetSelector || object.Equals(goToTargetSelector.Value, targetId))
            {
                return;
            }

            _stepManipulationEventArgs.Add(new PropertyValueChangeEventArgs()
            {
                Step = goToStep,
                StepPropertyValue = goToTargetSelector,
                OldValue = goToTargetSelector.Value,
                OldExpression = goToTargetSelector.Expression,
                OldXPathSettings = goToTargetSelector.XPathSettings,
                NewValue = targetId,
                NewExpression = goToTargetSelector.Expression,
                NewXPathSettings = goToTargetSelector.XPathSettings,
                IsGlobalEvent = false,
            });
            goToTargetSelector.SetValue(targetId, false);
        }
    }
}
