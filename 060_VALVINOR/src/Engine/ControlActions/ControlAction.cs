using System;
using System.Collections.Generic;
using VALVINOR.Logic;

namespace VALVINOR.Engine.ControlActions
{
    /// <summary>
    /// What the engine does after an activity ran, as returned by <see cref="Core.Activity.Next"/>.
    /// </summary>
    public enum ControlActionType
    {
        /// <summary> Run the step's children (again, for a loop), then continue after it. </summary>
        Default,

        /// <summary> Skip the children and go on with the next sibling. </summary>
        Next,

        /// <summary> Leave the current script. </summary>
        Return,

        /// <summary> Leave the innermost container. </summary>
        ReturnFromContainer,

        /// <summary> Stop the run after this step. </summary>
        SmoothStop,

        /// <summary> Run the child branch whose activity is one of <see cref="ControlAction.BranchTypes"/>. </summary>
        Branch,

        /// <summary> Continue at the step with <see cref="ControlAction.StepId"/>. </summary>
        StepById
    }

    public sealed class ControlAction
    {
        private ControlAction(ControlActionType type)
        {
            Type = type;
        }

        public static ControlAction Default { get; } = new ControlAction(ControlActionType.Default);

        public static ControlAction Next { get; } = new ControlAction(ControlActionType.Next);

        public static ControlAction Return { get; } = new ControlAction(ControlActionType.Return);

        public static ControlAction ReturnFromContainer { get; } = new ControlAction(ControlActionType.ReturnFromContainer);

        public static ControlAction SmoothStop { get; } = new ControlAction(ControlActionType.SmoothStop);

        public ControlActionType Type { get; }

        /// <summary>
        /// For a branch: with one type, the child branch of that type runs. With two, the children
        /// of the first type are tried in order (each gets <see cref="BranchData"/>, runs, and is
        /// taken when its Next is Default: an ElseIf whose condition holds, a Case matching the
        /// Switch value); when none is taken the child of the second type runs.
        /// </summary>
        public IReadOnlyList<Type> BranchTypes { get; private set; } = Array.Empty<Type>();

        /// <summary> Data handed to the branch activity (its BranchData). </summary>
        public object BranchData { get; private set; }

        public string StepId { get; private set; }

        /// <summary> Steps to search for <see cref="StepId"/>; null means the whole script. </summary>
        public IEnumerable<ExecutableStep> BranchRoots { get; private set; }

        /// <summary> Context to restore before jumping; null keeps the current one. </summary>
        public Context Context { get; private set; }

        public static ControlAction Branch<T>(object data = null)
            => new ControlAction(ControlActionType.Branch) { BranchTypes = new[] { typeof(T) }, BranchData = data };

        public static ControlAction Branch<T1, T2>(object data)
            => new ControlAction(ControlActionType.Branch) { BranchTypes = new[] { typeof(T1), typeof(T2) }, BranchData = data };

        public static ControlAction StepByID(string id, IEnumerable<ExecutableStep> roots, Context context)
            => new ControlAction(ControlActionType.StepById) { StepId = id, BranchRoots = roots, Context = context };
    }
}
