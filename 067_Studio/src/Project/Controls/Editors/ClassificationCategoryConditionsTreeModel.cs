/*
 * Adapts a tree of classification conditions to the tree-list view's ITreeModel. A null parent
 * stands for the top level, which is the root condition's children. Any other parent is read as a
 * condition, and its Children list supplies the rows.
 */
using System.Collections;
using Activities.Strings.Classification;
using UI.Controls.TreeListView;

namespace Studio.Project.Controls.Editors
{
    internal class ClassificationCategoryConditionsTreeModel: ITreeModel
    {
        private readonly AClassificationCondition _rootCodition;

        public ClassificationCategoryConditionsTreeModel(AClassificationCondition rootCondition)
        {
            _rootCodition = rootCondition;
        }

        public IEnumerable GetChildren(object parent)
        {
            {
                if (parent != null)
                {
                    return (parent as AClassificationCondition).Children;
                }

                return _rootCodition.Children;
            }
        }

        public bool HasChildren(object parent)
        {
            // The parent is cast with no null fallback, so it must be a condition; a null or
            // non-condition parent throws NullReferenceException here.
            return (parent as AClassificationCondition).Children.Count > 0;
        }
    }
}
