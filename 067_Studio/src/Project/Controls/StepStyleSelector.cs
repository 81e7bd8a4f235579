/*
 * Chooses an item container style for each script step, based on the application's current
 * ScriptViewVariant setting. In the Strings view, an activity-type lookup takes priority, followed
 * by loop, container and single-step styles. In the Flowchart view, the choice depends on the
 * step's class and whether it is displayed as a tree. Items that are not steps, and any other view
 * variant, fall back to the base selector.
 */
using VALVINOR.Core.Base;
using VALVINOR.Logic;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Studio.Project.Controls
{
    internal class StepStyleSelector : StyleSelector
    {
        public Style StringsSingleStepStyle { get; set; }
        public Style StringsContainerStepStyle { get; set; }
        public Style StringsLoopStepStyle { get; set; }
        public Style StringsConditionStepStyle { get; set; }
        public Style StringsIfTrueStepStyle { get; set; }
        public Style StringsElseIfStepStyle { get; set; }
        public Style StringsIfFalseStepStyle { get; set; }

        public Style FlowchartExecutableStepDefaultContainerStyle { get; set; }
        public Style FlowchartExecutableStepBranchContainerStyle { get; set; }
        public Style FlowchartCommentStepContainerStyle { get; set; }
        public Style StringsSwitchStepStyle { get; set; }
        public Style StringsCaseStepStyle { get; set; }
        public Style StringsDefaultCaseStepStyle { get; set; }

        /// <summary>
        /// Maps an activity type to a getter rather than to a Style. The lambdas read the
        /// properties at lookup time, so styles assigned after construction, such as from XAML, are
        /// the ones returned.
        /// </summary>
        private readonly Dictionary<Type, Func<Style>> _activityTypeToStringsStyleMap;

        public StepStyleSelector()
        {
            _activityTypeToStringsStyleMap = new Dictionary<Type, Func<Style>>()
            {
                [typeof(If)] = () => StringsConditionStepStyle,
                [typeof(IfTrue)] = () => StringsIfTrueStepStyle,
                [typeof(ElseIf)] = () => StringsElseIfStepStyle,
                [typeof(IfFalse)] = () => StringsIfFalseStepStyle,
                [typeof(Switch)] = () => StringsSwitchStepStyle,
                [typeof(Case)] = () => StringsCaseStepStyle,
                [typeof(DefaultCase)] = () => StringsDefaultCaseStepStyle
            };
        }

        /// <summary>
        /// The setting is read on every call, so a change of view variant affects only containers
        /// that are styled afterwards.
        /// </summary>
        public override Style SelectStyle(object item, DependencyObject container)
        {
            if (item is not AbstractStep step)
                return base.SelectStyle(item, container);

            if (Studio.Settings.ApplicationSettings.Default.ScriptViewVariant == Settings.ScriptViewVariant.Strings)
                return SelectStringsStyle(step);
            else if (Studio.Settings.ApplicationSettings.Default.ScriptViewVariant == Settings.ScriptViewVariant.Flowchart)
                return SelectFlowchartStyle(step);

            return base.SelectStyle(item, container);
        }

        private Style SelectStringsStyle(AbstractStep step)
        {
            // The lookup matches the exact activity Type and runs before the loop and container
            // checks. For example, an If step gets the condition style even when it has children.
            if (step is ExecutableStep executableStep
                && _activityTypeToStringsStyleMap.TryGetValue(executableStep.ActivityType, out var getStyle))
                return getStyle();

            if (step.IsLoop)
                return StringsLoopStepStyle;

            // A step counts as a container either when it is allowed to have children or when it
            // already has some.
            if (step.CanHasChilds || step.Childs.Count > 0)
                return StringsContainerStepStyle;

            return StringsSingleStepStyle;
        }

        /// <summary>
        /// Arm order matters: the guarded tree arm must precede the plain ExecutableStep arm. Steps
        /// that are neither executable nor comments get the default container style.
        /// </summary>
        private Style SelectFlowchartStyle(AbstractStep step)
        {
            return step switch
            {
                ExecutableStep when step.IsDisplayedAsTree => FlowchartExecutableStepBranchContainerStyle,
                ExecutableStep => FlowchartExecutableStepDefaultContainerStyle,
                CommentStep => FlowchartCommentStepContainerStyle,
                _ => FlowchartExecutableStepDefaultContainerStyle
            };
        }
    }
}
