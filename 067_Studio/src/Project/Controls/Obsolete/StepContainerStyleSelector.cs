/*
 * Picks the item-container style for a script step from the view mode of the script document that
 * hosts the container. Tree mode uses one style for every step. Flowchart mode separates comment
 * steps, executable steps shown as branches, and all other steps. Any exception during the lookup
 * is swallowed, and such items, like non-step items, get the base selector's style.
 */
using VALVINOR.Logic;
using Studio.Settings;
using System.Windows;
using System.Windows.Controls;
using Studio.Views.ProjectScreen;
using static UI.Extensions;

namespace Studio.Project.Controls.Obsolete
{
    [System.Obsolete]
    internal class StepContainerStyleSelector : StyleSelector
    {
        public Style TreeViewAbstractStepContainerStyle { get; set; }

        public Style FlowchartExecutableStepDefaultContainerStyle { get; set; }
        public Style FlowchartExecutableStepBranchContainerStyle { get; set; }
        public Style FlowchartCommentStepContainerStyle { get; set; }

        public override Style SelectStyle(object item, DependencyObject container)
        {
            Style result;

            try
            {
                if (item is AbstractStep)
                {
                    // The mode comes from the ScriptDocumentView ancestor of this container, so
                    // the style follows the document that shows the step.
                    if (container.FindVisualAncestor<ScriptDocumentView>().ViewMode == ScriptViewVariant.Tree)
                        result = TreeViewAbstractStepContainerStyle;
                    else
                        switch (item)
                        {
                            case CommentStep:
                                result = FlowchartCommentStepContainerStyle;
                                break;
                            // Only executable steps with IsDisplayedAsTree get the branch style;
                            // other executable steps and any other step type take the default.
                            case ExecutableStep s when s.IsDisplayedAsTree:
                                result = FlowchartExecutableStepBranchContainerStyle;
                                break;
                            default:
                                result = FlowchartExecutableStepDefaultContainerStyle;
                                break;
                        }
                    return result;
                }
            }
            catch
            {
                // ignored
            }

            return base.SelectStyle(item,container);
        }
    }
}
