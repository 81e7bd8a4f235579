using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace UI.Controls.TreeListView
{
    /// <summary>
    /// A ListView whose rows are the visible nodes of a tree: expanding a node inserts its children's
    /// rows below it, collapsing removes them. The tree comes from an ITreeModel.
    /// </summary>
    public class TreeList : ListView
    {
        private ITreeModel _model;

        public TreeList()
        {
            Rows = new ObservableCollectionAdv<TreeNode>();
            Root = new TreeNode(this, null);
            Root.AssignIsExpanded(true);
            ItemsSource = Rows;
            ItemContainerGenerator.StatusChanged += HandleItemContainerGeneratorStatusChanged;
        }

        /// <summary>
        /// Setting a model rebuilds the tree from its top-level items; null empties it.
        /// </summary>
        public ITreeModel Model
        {
            get => _model;
            set
            {
                if (_model == value)
                {
                    return;
                }

                _model = value;
                Root.Clear();
                Rows.Clear();
                CreateChildrenNodes(Root);
            }
        }

        public TreeNode Root { get; }

        public ReadOnlyCollection<TreeNode> Nodes => Root.Nodes;

        public TreeNode SelectedNode => SelectedItems.Count > 0 ? SelectedItems[0] as TreeNode : null;

        public ICollection<TreeNode> SelectedNodes => SelectedItems.Cast<TreeNode>().ToArray();

        internal ObservableCollectionAdv<TreeNode> Rows { get; }

        /// <summary>
        /// A node to focus once its row container has been generated.
        /// </summary>
        internal TreeNode PendingFocusNode { get; set; }

        protected override DependencyObject GetContainerForItemOverride() => new TreeListItem();

        protected override bool IsItemItsOwnContainerOverride(object item) => item is TreeListItem;

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            if (element is TreeListItem treeListItem && item is TreeNode node)
            {
                treeListItem.Node = node;
                base.PrepareContainerForItemOverride(element, node.Tag);
                return;
            }

            base.PrepareContainerForItemOverride(element, item);
        }

        internal void SetIsExpanded(TreeNode node, bool value)
        {
            if (value)
            {
                if (!node.IsExpandedOnce)
                {
                    node.IsExpandedOnce = true;
                    node.AssignIsExpanded(true);
                    CreateChildrenNodes(node);
                }
                else
                {
                    node.AssignIsExpanded(true);
                    CreateChildrenRows(node);
                }
            }
            else
            {
                DropChildrenRows(node, false);
                node.AssignIsExpanded(false);
            }
        }

        internal void CreateChildrenNodes(TreeNode node)
        {
            var children = _model?.GetChildren(node.Tag);
            if (children is null)
            {
                return;
            }

            node.IsExpandedOnce = true;
            node.ChildrenSource = children;
            foreach (var child in children)
            {
                node.AddChild(new TreeNode(this, child));
            }

            if (node.IsExpanded)
            {
                CreateChildrenRows(node);
            }
        }

        internal void CreateChildrenRows(TreeNode node)
        {
            var index = Rows.IndexOf(node);
            if (index >= 0 || node == Root)
            {
                Rows.InsertRange(index + 1, node.AllVisibleChildren.ToArray());
            }
        }

        internal void DropChildrenRows(TreeNode node, bool removeParent)
        {
            var start = Rows.IndexOf(node);
            if (start < 0 && node != Root)
            {
                return;
            }

            var count = node.VisibleChildrenCount;
            if (removeParent)
            {
                count++;
            }
            else
            {
                start++;
            }

            Rows.RemoveRange(start, count);
        }

        internal bool HasChildren(TreeNode node) => node == Root || (_model?.HasChildren(node.Tag) ?? false);

        private void HandleItemContainerGeneratorStatusChanged(object sender, System.EventArgs e)
        {
            if (ItemContainerGenerator.Status == GeneratorStatus.ContainersGenerated && PendingFocusNode is not null)
            {
                (ItemContainerGenerator.ContainerFromItem(PendingFocusNode) as TreeListItem)?.Focus();
                PendingFocusNode = null;
            }
        }
    }
}
