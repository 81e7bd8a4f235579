/*
 * Decides whether one or more steps may be dropped into a container node's step. Each dropped step
 * is run through three rule functions in a fixed order, and each rule takes the container's step
 * and the dropped step. The first rule that returns false rejects the drop. A batch is accepted
 * only when every step in it passes, and nothing is accepted while the container has no step.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using VALVINOR.BaseActivities;
using VALVINOR.Core.Base;
using VALVINOR.Logic;
using UI.Flowchart.ViewModels.StepNodes.Containers;

namespace UI.Flowchart.Services.StepNodes.Container
{
    internal class DragOverValidator
    {
        private readonly ContainerNodeViewModel _container;
        /// <summary>
        /// The rules run in this list order and stop at the first false, so the order decides which
        /// rule rejects a drop; each rule returns a plain bool with no side effects.
        /// </summary>
        private readonly List<Func<AbstractStep, AbstractStep, bool>> _rules;

        internal DragOverValidator(ContainerNodeViewModel container)
        {
            _container = container;
            _rules = new List<Func<AbstractStep, AbstractStep, bool>>
            {
                IsAllChildrenAllowed,
                IsSpecifiedChildrenAllowed,
                IsNotVirtualChild
            };
        }

        /// <summary>
        /// An empty sequence passes; otherwise the first rejected step ends the loop with false.
        /// </summary>
        internal bool Validate(IEnumerable<AbstractStep> stepsToDrop)
        {
            foreach (var step in stepsToDrop)
            {
                if (!Validate(step))
                {
                    return false;
                }
            }

            return true;
        }

        internal bool Validate(AbstractStep stepToDrop)
        {
            if (_container.Step is null)
            {
                return false;
            }

            foreach (var rule in _rules)
            {
                if (!rule(_container.Step, stepToDrop))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Rejects any drop into a step that cannot have children, whatever is being dropped.
        /// </summary>
        private bool IsAllChildrenAllowed(AbstractStep parentStep, AbstractStep stepToDrop)
        {
            return parentStep.CanHasChilds;
        }

        /// <summary>
        /// Three gates in turn: the dropped step's AllowedParents (checked only when the
        /// container's step is an ExecutableStep), then the container's AllowedChildren, then the
        /// sibling constraints.
        /// </summary>
        private bool IsSpecifiedChildrenAllowed(AbstractStep parentStep, AbstractStep stepToDrop)
        {
            bool specifiedChildrenAllowed = false;

            if (stepToDrop.AllowedParents is not null && parentStep is ExecutableStep parent 
                                                      && !stepToDrop.AllowedParents.Contains(parent.ActivityType))
            {
                return false;
            }

            // Executable steps pass when the parent has no AllowedChildren list or lists this
            // activity type; a comment passes only when the parent has no such list; any other
            // step kind stays false and is rejected.
            if (stepToDrop is ExecutableStep stepToValidate)
            {
                specifiedChildrenAllowed = parentStep.AllowedChildren is null 
                                           || parentStep.AllowedChildren.Contains(stepToValidate.ActivityType);
            }
            else if (stepToDrop is CommentStep)
            {
                specifiedChildrenAllowed = parentStep.AllowedChildren is null;
            }

            if (!specifiedChildrenAllowed)
            {
                return false;
            }

            // The drop fails only when both sibling checks fail, so one null sibling list is
            // enough to pass: a step with AllowedPrecedingSiblings [If] and no subsequent list is
            // accepted even with no If child present.
            if (!CheckPrecedingSteps(parentStep, stepToDrop) && !CheckSubsequentSteps(parentStep, stepToDrop))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Position is not considered: any ExecutableStep child whose type is in the list satisfies
        /// it, and a null list always passes.
        /// </summary>
        private bool CheckPrecedingSteps(AbstractStep parentStep, AbstractStep stepToDrop)
        {
            if (stepToDrop.AllowedPrecedingSiblings is not null
                && parentStep.Childs.LastOrDefault(x => x is ExecutableStep step
                                                        && stepToDrop.AllowedPrecedingSiblings.Contains(
                                                            step.ActivityType)) is null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Same test as CheckPrecedingSteps, against AllowedSubsequentSiblings; FirstOrDefault here
        /// versus LastOrDefault there changes nothing about the result.
        /// </summary>
        private bool CheckSubsequentSteps(AbstractStep parentStep, AbstractStep stepToDrop)
        {
            if (stepToDrop.AllowedSubsequentSiblings is not null
                && parentStep.Childs.FirstOrDefault(x => x is ExecutableStep step
                                                         && stepToDrop.AllowedSubsequentSiblings.Contains(
                                                             step.ActivityType)) is null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Executable steps whose activity type is GoToStep or ReturnFromContainer can never be
        /// dropped into a container.
        /// </summary>
        private bool IsNotVirtualChild(AbstractStep parentStep, AbstractStep stepToDrop)
        {
            if (stepToDrop is ExecutableStep step
                && (step.ActivityType == typeof(GoToStep) || step.ActivityType == typeof(ReturnFromContainer)))
            {
                return false;
            }

            return true;
        }
    }
}
