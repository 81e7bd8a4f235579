/*
 * Provides a WPF control for editing a classifier made of categories, where each category holds a
 * tree of conditions. On load it clones the classifier held in EditableStepProp into
 * EditableClassifier. GetActualClassifier later moves the edited categories back into the original
 * object. Buttons, delete commands and GongSolutions drag and drop change the condition tree of
 * the selected category. A per-category list of collapsed conditions is kept, so each time the
 * tree is rebuilt it is fully expanded and then those nodes are collapsed again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Activities.Strings.Classification;
using Activities.Strings.Classification.Enums;
using VALVINOR.Logic;
using GongSolutions.Wpf.DragDrop;
using Studio.LocalizationUI;
using UI;
using UI.Controls.TreeListView;

namespace Studio.Project.Controls.Editors;

public partial class EmbeddableClassificationEditor : UserControl, IDropTarget, IDragSource
{
       /// <summary>
       /// Holds the classifier read from EditableStepProp when the control loads, or a new one when
       /// that value is not a Classifier. Edits go to a clone of it until GetActualClassifier
       /// writes them back.
       /// </summary>
       private Classifier _initialClassifier;

       /// <summary>
       /// The registered name joins the class name and the property name. It is not the bare
       /// property name, which EditableClassifierProperty uses below.
       /// </summary>
       public static readonly DependencyProperty EditableStepPropProperty =
              DependencyProperty.Register(nameof(EmbeddableClassificationEditor) + nameof(EditableStepProp), typeof(StepPropertyValue),
                     typeof(EmbeddableClassificationEditor), new UIPropertyMetadata(null));
       public StepPropertyValue EditableStepProp
       {
              get => GetValue(EditableStepPropProperty) as StepPropertyValue;
              set => SetValue(EditableStepPropProperty, value);
       }
       public static readonly DependencyProperty EditableClassifierProperty =
              DependencyProperty.Register(nameof(EditableClassifier), typeof(Classifier),
                     typeof(EmbeddableClassificationEditor), new UIPropertyMetadata(null));
       /// <summary>
       /// The setter is private: the value is assigned only in ClassificationEditor_Loaded, as a
       /// clone of _initialClassifier.
       /// </summary>
       public Classifier EditableClassifier
       {
              get => GetValue(EditableClassifierProperty) as Classifier;
              private set => SetValue(EditableClassifierProperty, value);
       }

       private ClassificationCategory _selectedClassificationCategory => CategoriesList.SelectedItem as ClassificationCategory;

       private TreeNode _classificationConditionsTreeRoot => ConditionsTreeListView.Root;
       private TreeNode _selectedClassificationConditionTreeNode => ConditionsTreeListView.SelectedNode;

       /// <summary>
       /// This is null when no node is selected or when the selected node's Tag is not a condition.
       /// </summary>
       private AClassificationCondition _selectedClassificationCondition => _selectedClassificationConditionTreeNode?.Tag as AClassificationCondition;

       // хранятся свёрнутые узлы
       private Dictionary<ClassificationCategory, List<AClassificationCondition>> CollapsedClassificationConditionsDictionary = new();
       public EmbeddableClassificationEditor()
       {
              InitializeComponent();
       }

       // переносит накопленные категории EditableClassifier в исходный классификатор и возвращает его
       public Classifier GetActualClassifier()
       {
              // Empties the original's categories and then adds every category of the clone. The
              // original then holds the same category objects that were edited.
              foreach (var category in _initialClassifier.Categories)
              {
                     _initialClassifier.RemoveCategory(category);
              }
              foreach (var category in EditableClassifier.Categories)
              {
                     _initialClassifier.AddCategory(category);
              }
              // The change flag on the working copy is reset once its categories have been handed
              // over.
              if (EditableClassifier.IsCategoriesChanged)
              {
                     EditableClassifier.IsCategoriesChanged = false;
              }
              return _initialClassifier;
       }

       #region UI Event Handlers

       /// <summary>
       /// The delete command on the category list is enabled only while a category is selected. The
       /// condition tree uses the same rule for a selected condition.
       /// </summary>
       private void CategoriesList_Delete_CanExecute(object sender, CanExecuteRoutedEventArgs e) => e.CanExecute = CategoriesList.SelectedItem is not null;
       private void CategoriesList_Delete_Executed(object sender, ExecutedRoutedEventArgs e) => RemoveCategory(_selectedClassificationCategory);

       private void ConditionsTreeListView_Delete_CanExecute(object sender, CanExecuteRoutedEventArgs e) => e.CanExecute = _selectedClassificationCondition is not null;
       private void ConditionsTreeListView_Delete_Executed(object sender, ExecutedRoutedEventArgs e) => RemoveCondition(_selectedClassificationCondition);

       private void AddCategoryButton_Click(object sender, RoutedEventArgs e)
       {
              // The default name is a localized prefix followed by the count plus one; with two
              // categories present, the new one gets suffix 3. Each new category starts with an
              // empty And group as its root condition.
              var newCategory = new ClassificationCategory($"{UIElements.ClassificationEditor_DefaultCategoryName} {EditableClassifier.Categories.Count + 1}",
                     new ClassificationGroupCondition(ClassificationGroupConditionOperator.And));
              EditableClassifier.AddCategory(newCategory);
              // Every category needs an entry here, because RestoreConditionsTreeListVisualState
              // and the expander handler look this dictionary up by the selected category without
              // checking first.
              CollapsedClassificationConditionsDictionary.Add(newCategory, new List<AClassificationCondition>());
       }

       private void RemoveCategoryButton_Click(object sender, RoutedEventArgs e) => RemoveCategory(_selectedClassificationCategory);

       private void AddConditionButton_Click(object sender, RoutedEventArgs e)
       {
              // This handler also serves the group button. AddConditionButton gets a plain
              // Contains condition with empty text, and any other sender gets an empty And group.
              AClassificationCondition newCondition = (sender != AddConditionButton)
                     ? new ClassificationGroupCondition(ClassificationGroupConditionOperator.And)
                     : new ClassificationCondition(ClassificationConditionOperator.Contains, string.Empty);
              AddCondition(newCondition, _selectedClassificationConditionTreeNode);
       }

       private void RemoveConditionButton_Click(object sender, RoutedEventArgs e) => RemoveCondition(_selectedClassificationCondition);

       private void ClassificationEditor_Loaded(object sender, RoutedEventArgs e)
       {
              // сохраняем полученный классификатор
              _initialClassifier = EditableStepProp.Value as Classifier;

              // если он null то это едитор создавался на пустом шаге
              // если классификатор не null,
              // то мы создаем копию этого классификатора для работы с ним, чтобы не путаться
              _initialClassifier ??= new Classifier();
              EditableClassifier = _initialClassifier.Clone();

              // Seeds an empty collapsed-nodes list for each category loaded with the classifier.
              foreach (ClassificationCategory category in EditableClassifier.Categories)
              {
                     CollapsedClassificationConditionsDictionary.Add(category, new List<AClassificationCondition>());
              }
       }

       private void CategoriesList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
       {
              // Double-click toggles IsEnabled on the selected category; nothing happens when no
              // category is selected.
              var item = (sender as ListView)?.SelectedValue as ClassificationCategory;
              if (item is not null)
              {
                     item.IsEnabled = !(item.IsEnabled);
              }
       }

       private void CategoriesList_SelectionChanged(object sender, SelectionChangedEventArgs e)
       {
              // With no category selected, every editing button is disabled and the condition tree
              // is emptied.
              if (_selectedClassificationCategory is null)
              {
                     RemoveCategoryButton.IsEnabled = false;
                     AddConditionButton.IsEnabled = false;
                     AddGroupConditionButton.IsEnabled = false;
                     RemoveConditionButton.IsEnabled = false;
                     ConditionsTreeListView.Model = null;
                     return;
              }

              RemoveCategoryButton.IsEnabled = true;
              AddConditionButton.IsEnabled = true;
              AddGroupConditionButton.IsEnabled = true;

              // The model is cleared before the new one, built on the selected category's root
              // condition, is assigned. RefreshTreeListhModel uses the same null-then-set step.
              ConditionsTreeListView.Model = null;

              // меняем привязанный контекст к списку
              ConditionsTreeListView.Model = new ClassificationCategoryConditionsTreeModel(_selectedClassificationCategory.Condition);
              // The freshly bound tree has no saved expansion state, so the category's recorded
              // collapsed nodes are applied again.
              RestoreConditionsTreeListVisualState();
       }

       private void ConditionsTreeListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
       {
              if (_selectedClassificationCondition is null)
              {
                     RemoveConditionButton.IsEnabled = false;
                     return;
              }
              RemoveConditionButton.IsEnabled = true;
       }

       private void ConditionsTreeListView_ConditionOperatorRowExpander_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
       {
              var rowExpander = sender as RowExpander;
              // Walks up from the clicked expander to its row to reach the tree node it toggles.
              var treeListItem = rowExpander?.FindVisualAncestor<TreeListItem>();

              TreeNode treeItem = treeListItem?.Node;

              if (treeItem is not null)
              {
                     // This runs in the preview handler, before the expander toggles, so
                     // IsExpanded still holds the old state. An expanded node is about to collapse
                     // and is recorded. A collapsed node is about to open and is dropped from the
                     // list.
                     if (treeItem.IsExpanded)
                     {
                            CollapsedClassificationConditionsDictionary[_selectedClassificationCategory]
                                   .Add(treeItem.Tag as AClassificationCondition);
                     }
                     else
                     {
                            CollapsedClassificationConditionsDictionary[_selectedClassificationCategory]
                                   .Remove(treeItem.Tag as AClassificationCondition);
                     }
              }
       }

       private void ConditionsTreeListView_ConditionOperatorComboBox_Loaded(object sender, RoutedEventArgs e)
       {
              if (sender is not ComboBox comboBox)
              {
                     return;
              }

              // Fills the combo box with every value of the runtime enum type of the bound
              // condition's Operator. A plain condition and a group therefore each offer their own
              // operator set.
              comboBox.ItemsSource = Enum.GetValues(((sender as ComboBox)?.DataContext as AClassificationCondition).Operator.GetType());
       }
       #endregion

       // разворачиваем все дочерние узлы
       private void ExpandAllChildrenNodes(TreeNode root)
       {
              // Each child is expanded before the method recurses into it, so every level under
              // the given root gets opened.
              var children = root.AllVisibleChildren;
              foreach (var item in children)
              {
                     item.IsExpanded = true;
                     ExpandAllChildrenNodes(item);
              }
       }

       // восстановление состояния древовидного списка
       private void RestoreConditionsTreeListVisualState()
       {
              // разворачиваем все узлы
              ExpandAllChildrenNodes(_classificationConditionsTreeRoot);

              // сворачиваем ранее свёрнутые узлы
              foreach (var collapsedCondition in CollapsedClassificationConditionsDictionary[_selectedClassificationCategory])
              {
                     // Nodes are matched by Tag equality among the tree's visible nodes. A stored
                     // condition with no matching visible node is skipped.
                     var node = ConditionsTreeListView.Root.AllVisibleChildren.FirstOrDefault(x => x.Tag.Equals(collapsedCondition));
                     if (node is not null)
                     {
                            node.IsExpanded = false;
                     }
              }
       }

       // для обновления инфомарции в компоненте
       private void UpdateTreeListVisualState()
       {
              // Collapsing and re-expanding the root makes the tree view show children that were
              // just added to the model.
              var root = _classificationConditionsTreeRoot;
              root.IsExpanded = false;
              root.IsExpanded = true;
       }

       // обновление древовидного списка
       private void RefreshTreeListhModel()
       {
              // Setting the same model back after null makes the view rebuild its nodes. Because
              // that rebuild drops the expansion state, the collapsed nodes are then restored.
              var model = ConditionsTreeListView.Model;
              ConditionsTreeListView.Model = null;
              ConditionsTreeListView.Model = model;
              RestoreConditionsTreeListVisualState();
       }

       // Удаление категории
       private void RemoveCategory(ClassificationCategory category)
       {
              // The category's collapsed-node list is discarded together with the category itself.
              CollapsedClassificationConditionsDictionary.Remove(category);
              EditableClassifier.RemoveCategory(category);
       }

       private void AddCondition(AClassificationCondition condition, TreeNode targetNode)
       {
              // A group target receives the condition as its last child. A plain condition target
              // that has a parent gets the new condition appended to that parent, after its
              // siblings. Anything else goes under the selected category's root group. For
              // example, with a Contains condition selected inside group G, the new condition is
              // appended to G.
              var parent = targetNode?.Tag as AClassificationCondition;
              if (parent is not null)
              {
                     // The target node is expanded so the added condition shows beneath it.
                     targetNode.IsExpanded = true;
                     if (parent is ClassificationGroupCondition)
                     {
                            parent.Children.Add(condition);
                            condition.Parent = parent;
                            UpdateTreeListVisualState();
                            return;
                     }

                     var nodeParent = parent.Parent;
                     if (nodeParent is not null)
                     {
                            nodeParent.Children.Add(condition);
                            condition.Parent = nodeParent;
                            UpdateTreeListVisualState();
                            return;
                     }
              }

              // This path is also taken when no node is selected, or when the selected condition
              // has no parent.
              var categoryParent = _selectedClassificationCategory.Condition;
              categoryParent.Children.Add(condition);
              condition.Parent = categoryParent;
              UpdateTreeListVisualState();
       }

       // Удаление условия
       private void RemoveCondition(AClassificationCondition condition)
       {
              // A condition without a parent is removed from the category's root group directly.
              // Clearing Parent afterwards lets the drop handlers re-add the same condition
              // elsewhere.
              var myCondition = condition.Parent;
              if (myCondition is null)
              {
                     _selectedClassificationCategory.Condition.Children.Remove(condition);
              }
              else
              {
                     myCondition.Children.Remove(condition);
              }
              condition.Parent = null;
       }

       #region GongSolutions.Wpf.DragDrop
       public bool CanStartDrag(IDragInfo dragInfo)
       {
              // Any non-null source item may be dragged. StartDrag passes the item itself as the
              // data, with a Move effect.
              if (dragInfo.SourceItem is not null)
              {
                     return true;
              }
              return false;
       }

       public void StartDrag(IDragInfo dragInfo)
       {
              dragInfo.Effects = DragDropEffects.Move;
              dragInfo.Data = dragInfo.SourceItem;
       }

       public void DragCancelled() { }

       private void SetAsNone(IDropInfo dropInfo)
       {
              dropInfo.Effects = DragDropEffects.None;
              dropInfo.DropTargetAdorner = null;
       }

       private void SetAsInsert(IDropInfo dropInfo)
       {
              dropInfo.Effects = DragDropEffects.Move;
              dropInfo.DropTargetAdorner = DropTargetAdorners.Insert;
       }

       private void SetAsHighlight(IDropInfo dropInfo)
       {
              dropInfo.Effects = DragDropEffects.Move;
              dropInfo.DropTargetAdorner = typeof(DropTargetHighlightAdorner);
       }

       void IDropTarget.DragOver(IDropInfo dropInfo)
       {
              // Each pass starts as a refused drop. A group node under the cursor is then
              // highlighted for dropping inside it, and any other position, including empty space,
              // shows an insert line.
              SetAsNone(dropInfo);
              if (dropInfo.DragInfo is null) return;
              if (dropInfo.TargetItem is not null && (dropInfo.TargetItem as TreeNode).Tag is ClassificationGroupCondition)
                     SetAsHighlight(dropInfo);
              else
                     SetAsInsert(dropInfo);
       }

       // вставляет элемент на том же уровне вложенности, что и элемент, на который мы его бросаем
       private void InsertBetweenTree(IDropInfo dropInfo, TreeNode dragNode)
       {
              // The dragged condition is detached first, so the target's index below is taken from
              // a list that no longer contains it.
              var dragData = dragNode.Tag as AClassificationCondition;

              RemoveCondition(dragData);

              // если перетаскиваем в область вне видимости элементов списка, должны добавить в конец
              if (dropInfo.TargetItem is null)
              {
                     // A null target node makes AddCondition append the condition to the selected
                     // category's root group.
                     AddCondition(dragData, null);
                     return;
              }

              // After the target, the condition goes to the target's index plus one; before the
              // target, it goes to the target's index. For a target at index 2, that gives
              // position 3 or 2.
              if (dropInfo.InsertPosition.HasFlag(RelativeInsertPosition.AfterTargetItem))
              {
                     var targetNodeData = dropInfo.TargetItem as TreeNode;
                     var targetParent = (targetNodeData.Tag as AClassificationCondition).Parent;
                     // Both branches look the target up in its parent's Children, after the
                     // dragged item has been removed.
                     var targetIndex = targetParent.Children.IndexOf(targetNodeData.Tag as AClassificationCondition);
                     targetParent.Children.Insert(targetIndex + 1, dragData);
                     dragData.Parent = targetParent;
              }
              else if (dropInfo.InsertPosition.HasFlag(RelativeInsertPosition.BeforeTargetItem))
              {
                     var targetNodeData = dropInfo.TargetItem as TreeNode;
                     var targetParent = (targetNodeData.Tag as AClassificationCondition).Parent;
                     var targetIndex = targetParent.Children.IndexOf(targetNodeData.Tag as AClassificationCondition);
                     targetParent.Children.Insert(targetIndex, dragData);
                     dragData.Parent = targetParent;
              }
       }

       // Добавляет в Children элемента - когда ни до ни после, а внутри
       private void InsertInChilds(IDropInfo dropInfo, TreeNode dragNode)
       {
              // Placement is left to AddCondition with the highlighted node as target, so a drop
              // on a group appends the condition as that group's last child.
              var dragData = dragNode.Tag as AClassificationCondition;
              RemoveCondition(dragData);
              AddCondition(dragData, dropInfo.TargetItem as TreeNode);
       }

       void IDropTarget.Drop(IDropInfo dropInfo)
       {
              // Get drag amd drop data
              var dragNode = dropInfo.Data as TreeNode;

              // dragData is null if drag started outside this editor
              if (dragNode is null) return;

              // Ignore drop on itself or on any child node
              var dropNode = dropInfo.TargetItem as TreeNode;
              // Dropping onto the dragged node itself, or onto any of its descendants, would put a
              // condition inside its own subtree. Walking up the target's parents detects this and
              // cancels the move.
              if (dropNode is not null)
              {
                     if (dragNode.Equals(dropNode)) dragNode = null;

                     if (dragNode is not null)
                     {
                            for (var parent = dropNode.Parent; parent is not null; parent = parent.Parent)
                            {
                                   if (parent.Equals(dragNode))
                                   {
                                          dragNode = null;
                                          break;
                                   }
                            }
                     }
              }

              // Reset the drop effect if drag was canceled
              if (dragNode is null)
              {
                     SetAsNone(dropInfo);
              }
              // Execute drop operation
              else if (dropInfo.DropTargetAdorner == DropTargetAdorners.Insert)
              {
                     InsertBetweenTree(dropInfo, dragNode);
              }
              else if (dropInfo.DropTargetAdorner == typeof(DropTargetHighlightAdorner))
              {
                     InsertInChilds(dropInfo, dragNode);
              }

              // This runs for every drop of a tree node, including a cancelled one. It rebuilds
              // the tree from the model and restores the collapsed nodes.
              RefreshTreeListhModel();
       }

       /// <summary>
       /// The remaining drag-and-drop callbacks do nothing. TryCatchOccurredException returns true
       /// for every exception.
       /// </summary>
       public void Dropped(IDropInfo dropInfo) { }
       public void DragDropOperationFinished(DragDropEffects operationResult, IDragInfo dragInfo) { }
       public bool TryCatchOccurredException(System.Exception exception) => true;
       #endregion
}
