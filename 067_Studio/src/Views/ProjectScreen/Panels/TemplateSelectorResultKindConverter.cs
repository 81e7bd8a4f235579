/*
 * Chooses the data template for a group of search results by its ResultKind key. The template is
 * looked up by resource key from the container element.
 */
using System.Linq;

using System.Windows;
using System.Windows.Controls;

using Studio.ViewModels.ProjectScreen.Search.Result;

namespace Studio.Views.ProjectScreen.Panels
{
    class TemplateSelectorResultKindConverter : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // The cast throws if the container is not a FrameworkElement.
            FrameworkElement view = (FrameworkElement)container;
            if(item is IGrouping<ResultKind,ISearchResult> group)
            {
                if(group.Key == ResultKind.Step)
                {
                    // FindResource throws if the key cannot be found, while "as" gives null when
                    // the resource is not a DataTemplate.
                    return view.FindResource("StepsTemplate") as DataTemplate;
                }
                else if (group.Key == ResultKind.Parameter)
                {
                    return view.FindResource("ParametersTemplate") as DataTemplate;
                }
            }
            // Null lets WPF fall back to its default template.
            return null;
        }
    }
}
