/*
 * Chooses the display template for a classification condition: group conditions get
 * GroupConditionTemplate, and every other item, including null or non-condition objects, gets
 * ConditionTemplate.
 */
using System.Windows;
using System.Windows.Controls;
using Activities.Strings.Classification;

namespace Studio.Project.Controls.Editors
{
    internal class ClassificationConditionTemplateSelector: DataTemplateSelector
    {
        public DataTemplate ConditionTemplate { get; set; }

        public DataTemplate GroupConditionTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is ClassificationGroupCondition)
                return GroupConditionTemplate;
            return ConditionTemplate;
        }
    }
}
