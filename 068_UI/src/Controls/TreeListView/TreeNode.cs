using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace UI.Controls.TreeListView
{
    /// <summary>
    /// One item of a TreeList's tree, wrapping the model object (Tag). Its children follow the
    /// model's child collection when that collection raises change notifications.
    /// </summary>
    public sealed class TreeNode : INotifyPropertyChanged
    {
        private readonly Collection<TreeNode> _children = new();
        private IEnumerable _childrenSource;
        private bool _isExpanded;

        internal TreeNode(TreeList tree, object tag)
        {
            Tree = tree;
            Tag = tag;
            Nodes = new ReadOnlyCollection<TreeNode>(_children);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public TreeList Tree { get; }

        public object Tag { get; }

        public TreeNode Parent { get; private set; }

        public ReadOnlyCollection<TreeNode> Nodes { get; }

        public ReadOnlyCollection<TreeNode> Children => Nodes;

        public int Index => Parent?._children.IndexOf(this) ?? -1;

        public int Level => Parent is null ? -1 : Parent.Level + 1;

        public bool IsExpandable => Tree.HasChildren(this) && (!IsExpandedOnce || _children.Count > 0);

        public bool IsExpanded
        {
            get => _isExpanded;
            set
            {
                if (value == _isExpanded)
                {
                    return;
                }

                Tree.SetIsExpanded(this, value);
                OnPropertyChanged(nameof(IsExpanded));
                OnPropertyChanged(nameof(IsExpandable));
            }
        }

        /// <summary>
        /// Every descendant whose ancestors up to this node are all expanded, in row order.
        /// </summary>
        public IEnumerable<TreeNode> AllVisibleChildren
        {
            get
            {
                if (!IsExpanded)
                {
                    yield break;
                }

                foreach (var child in _children)
                {
                    yield return child;
                    foreach (var descendant in child.AllVisibleChildren)
                    {
                        yield return descendant;
                    }
                }
            }
        }

        internal int VisibleChildrenCount => AllVisibleChildren.Count();

        internal bool IsExpandedOnce { get; set; }

        internal IEnumerable ChildrenSource
        {
            set
            {
                if (_childrenSource is INotifyCollectionChanged oldSource)
                {
                    oldSource.CollectionChanged -= HandleChildrenSourceChanged;
                }

                _childrenSource = value;

                if (_childrenSource is INotifyCollectionChanged newSource)
                {
                    newSource.CollectionChanged += HandleChildrenSourceChanged;
                }
            }
        }

        public override string ToString() => Tag?.ToString() ?? string.Empty;

        internal void AssignIsExpanded(bool value) => _isExpanded = value;

        internal void AddChild(TreeNode child, int index = -1)
        {
            child.Parent = this;
            if (index < 0 || index > _children.Count)
            {
                _children.Add(child);
            }
            else
            {
                _children.Insert(index, child);
            }
        }

        internal void Clear()
        {
            ChildrenSource = null;
            _children.Clear();
            IsExpandedOnce = false;
        }

        private void HandleChildrenSourceChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add when e.NewItems is not null:
                    var index = e.NewStartingIndex;
                    foreach (var item in e.NewItems)
                    {
                        var node = new TreeNode(Tree, item);
                        AddChild(node, index < 0 ? -1 : index++);
                        InsertRow(node);
                    }
                    break;

                case NotifyCollectionChangedAction.Remove when e.OldItems is not null:
                    foreach (var item in e.OldItems)
                    {
                        var node = _children.FirstOrDefault(c => Equals(c.Tag, item));
                        if (node is not null)
                        {
                            if (IsVisibleRow(node))
                            {
                                Tree.DropChildrenRows(node, true);
                            }

                            _children.Remove(node);
                        }
                    }
                    break;

                default:
                    // Replace, move and reset: the children are read again from the model.
                    if (IsExpanded)
                    {
                        Tree.DropChildrenRows(this, false);
                    }

                    foreach (var child in _children)
                    {
                        child.Clear();
                    }

                    _children.Clear();
                    Tree.CreateChildrenNodes(this);
                    break;
            }

            OnPropertyChanged(nameof(IsExpandable));
        }

        private bool IsVisibleRow(TreeNode node) => Tree.Rows.Contains(node);

        /// <summary>
        /// A new child gets its row right after the rows of the sibling before it, if this node's
        /// rows are shown.
        /// </summary>
        private void InsertRow(TreeNode node)
        {
            if (!IsExpanded || (this != Tree.Root && !Tree.Rows.Contains(this)))
            {
                return;
            }

            var previous = node.Index > 0 ? _children[node.Index - 1] : null;
            var after = previous is null ? this : previous.AllVisibleChildren.LastOrDefault() ?? previous;
            Tree.Rows.Insert(after == Tree.Root ? 0 : Tree.Rows.IndexOf(after) + 1, node);
        }

        private void OnPropertyChanged(string name) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }
}
