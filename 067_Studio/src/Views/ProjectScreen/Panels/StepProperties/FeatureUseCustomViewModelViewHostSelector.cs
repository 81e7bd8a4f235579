/*
 * Returns one of two data templates for any item, chosen only by whether the
 * StudioActivitySelector feature is enabled in the default feature manager; the item and container
 * arguments are not consulted.
 */
using System.Windows;
using System.Windows.Controls;

using CodeContractor.FeatureManagement;

namespace Studio.Views.ProjectScreen.Panels.StepProperties
{
    public class FeatureUseCustomViewModelViewHostSelector : DataTemplateSelector
    {
        public DataTemplate TrueTemplate { get; set; }
        public DataTemplate FalseTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item,
            DependencyObject container)
        {
            if (RpaFeatureManager.Default.IsEnabled(Features.StudioActivitySelector))
            {
                return TrueTemplate;
            }
            else
            {
                return FalseTemplate;
            }

        }
    }
}
