/*
 * Selects a data template for a script step, reading the view mode from the global
 * ApplicationSettings.Default rather than from the hosting view. Executable steps, unresolved
 * steps and all remaining steps each have a tree-mode template and a flowchart-mode template. Only
 * executable steps have a second flowchart variant, chosen by IsDisplayedAsTree. Non-step items go
 * to the base selector.
 */
using VALVINOR.Logic;
using Studio.Settings;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Studio.Project.Controls.Obsolete
{
    [System.Obsolete]
    internal class StepTemplateSelector : DataTemplateSelector
    {
        public DataTemplate TreeViewExecutableStepTemplate { get; set; }
        public DataTemplate TreeViewCommentStepTemplate { get; set; }
        public DataTemplate FlowchartExecutableStepDefaultTemplate { get; set; }
        public DataTemplate FlowchartExecutableStepBranchTemplate { get; set; }
        public DataTemplate FlowchartCommentStepTemplate { get; set; }

        public DataTemplate TreeViewuUndifideStepTemplate { get; set; }

        public DataTemplate FlowcharUndifideStepTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (!(item is AbstractStep))
                return base.SelectTemplate(item, container);

            var executableStep = item as ExecutableStep;
            if (executableStep is not null)
            {
                if (ApplicationSettings.Default.ScriptViewVariant == ScriptViewVariant.Tree)
                    return TreeViewExecutableStepTemplate;
                // IsDisplayedAsTree only matters in flowchart mode, because tree mode has already
                // returned above.
                if (executableStep.IsDisplayedAsTree)
                    return FlowchartExecutableStepBranchTemplate;
                return FlowchartExecutableStepDefaultTemplate;
            }
            else
            {
               // Any step that is neither executable nor unresolved falls through to the comment
               // templates below.
               if(item is UnresolvedStep)
				{
					if (ApplicationSettings.Default.ScriptViewVariant == ScriptViewVariant.Tree)
						return TreeViewuUndifideStepTemplate;
					return FlowcharUndifideStepTemplate;
				}

				if (ApplicationSettings.Default.ScriptViewVariant == ScriptViewVariant.Tree)
                    return TreeViewCommentStepTemplate;

                return FlowchartCommentStepTemplate;
            }
        }
    }
}
