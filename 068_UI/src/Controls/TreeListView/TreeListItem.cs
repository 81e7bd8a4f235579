/*
 * Handles keyboard navigation on a row container bound to a TreeNode: Right and Add expand, Left
 * and Subtract collapse. Focus moves to the node, its first child or its parent. It goes to the
 * container the tree generated for the target node; when there is none, the node is stored as the
 * tree's PendingFocusNode. Setting Node raises PropertyChanged for Node.
 */
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Input;


namespace UI.Controls.TreeListView
{
    public class TreeListItem : ListViewItem, INotifyPropertyChanged
    {
        private TreeNode _node;
        public TreeNode Node
        {
            get { return _node; }
            internal set
            {
                _node = value; OnPropertyChanged("Node");
            }
        }

        /// <summary>
        /// Keys are handled only when there is a node. Any key left unhandled, including every key
        /// while Node is null, goes to the base ListViewItem.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (Node != null)
            {
                switch (e.Key)
                {
                    case Key.Right:
                        e.Handled = true;
                        // Right on a collapsed node expands it and keeps focus there. On an
                        // expanded node it moves focus to the first child, or does nothing when
                        // there are no children.
                        if (!Node.IsExpanded)
                        {
                            Node.IsExpanded = true;
                            ChangeFocus(Node);
                        }
                        else
                        {
                            if (Node.Children.Count > 0)
                                ChangeFocus(Node.Children[0]);
                        }
                        break;
                    case Key.Left:
                        e.Handled = true;
                        // Left collapses only an expanded, expandable node; otherwise focus goes
                        // to the parent.
                        if (Node.IsExpanded && Node.IsExpandable)
                        {
                            Node.IsExpanded = false;
                            ChangeFocus(Node);
                        }
                        else
                            ChangeFocus(Node.Parent);
                        break;
                    case Key.Subtract: //-
                        e.Handled = true;
                        Node.IsExpanded = false;
                        ChangeFocus(Node);
                        break;
                    case Key.Add: //+
                        e.Handled = true;
                        Node.IsExpanded = true;
                        ChangeFocus(Node);
                        break;
                }
            }
            if (!e.Handled)
                base.OnKeyDown(e);
        }

        private void ChangeFocus(TreeNode node)
        {
            TreeList tree = node.Tree;
            if (tree != null)
            {
                // A node with no generated container is remembered as PendingFocusNode instead of
                // being focused now.
                var container = tree.ItemContainerGenerator.ContainerFromItem(node) as TreeListItem;
                if (container != null)
                    container.Focus();
                else
                    tree.PendingFocusNode = node;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
    }
}
