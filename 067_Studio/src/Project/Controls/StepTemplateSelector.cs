/*
 * Chooses the data template that renders each script step, following the same Strings or Flowchart
 * setting that the style selector uses. In the Strings view, executable steps go through an
 * activity-type lookup, then a container header or single-step template. Unresolved steps get an
 * undefined template, and every other step gets the comment template. Items that are not steps,
 * and any other view variant, fall back to the base selector.
 */
using VALVINOR.Core.Base;
using VALVINOR.Logic;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Studio.Project.Controls
{
    internal class StepTemplateSelector : DataTemplateSelector
    {
        public DataTemplate StringsSingleStepTemplate { get; set; }
        public DataTemplate StringsContainerStepHeaderTemplate { get; set; }
        public DataTemplate StringsUndefinedStepTemplate { get; set; }
        public DataTemplate StringsCommentStepTemplate { get; set; }

        public DataTemplate FlowchartExecutableStepDefaultTemplate { get; set; }
        public DataTemplate FlowchartExecutableStepBranchTemplate { get; set; }
        public DataTemplate FlowchartUndefinedStepTemplate { get; set; }
        public DataTemplate FlowchartCommentStepTemplate { get; set; }

        /// <summary>
        /// Holds getters so that templates assigned after construction are returned. Only TryCatch
        /// is mapped, and it uses the container header template.
        /// </summary>
        private readonly Dictionary<Type, Func<DataTemplate>> _activityTypeToStringsTemplateMap;

        public StepTemplateSelector()
        {
            _activityTypeToStringsTemplateMap = new Dictionary<Type, Func<DataTemplate>>
            {
                [typeof(TryCatch)] = () => StringsContainerStepHeaderTemplate
            };
        }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is not AbstractStep step)
                return base.SelectTemplate(item, container);

            if (Studio.Settings.ApplicationSettings.Default.ScriptViewVariant == Settings.ScriptViewVariant.Strings)
                return SelectStringsTemplate(step);
            else if (Studio.Settings.ApplicationSettings.Default.ScriptViewVariant == Settings.ScriptViewVariant.Flowchart)
                return SelectFlowchartTemplate(step);

            return base.SelectTemplate(item, container);
        }

        private DataTemplate SelectStringsTemplate(AbstractStep step)
        {
            if (step is ExecutableStep executableStep)
            {
                if (_activityTypeToStringsTemplateMap.TryGetValue(executableStep.ActivityType, out var getTemplate))
                    return getTemplate();

                // Only CanHasChilds is checked here, unlike the style selector, so an executable
                // step that has children but cannot hold them gets the single-step template.
                if (step.CanHasChilds)
                    return StringsContainerStepHeaderTemplate;

                return StringsSingleStepTemplate;
            }

            // Any non-executable step that is not unresolved, including comment steps, falls
            // through to the comment template.
            return step switch
            {
                UnresolvedStep => StringsUndefinedStepTemplate,
                _ => StringsCommentStepTemplate
            };
        }

        private DataTemplate SelectFlowchartTemplate(AbstractStep step)
        {
            // The guarded arm must come first. Otherwise every executable step would take the
            // default template.
            return step switch
            {
                ExecutableStep when step.IsDisplayedAsTree => FlowchartExecutableStepBranchTemplate,
                ExecutableStep => FlowchartExecutableStepDefaultTemplate,
                UnresolvedStep => FlowchartUndefinedStepTemplate,
                _ => FlowchartCommentStepTemplate
            };
        }
    }
}
