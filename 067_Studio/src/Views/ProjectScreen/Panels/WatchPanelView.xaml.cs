/*
 * Shows watch expressions in a grid whose result column picks a cell template per item: one for an
 * empty expression, one for an exception result and one for a computed value. Because a template
 * selector runs only when a cell is built, the view re-applies the column's selector whenever the
 * collection or any item's ComputedValue changes, so cells choose again. Pressing Enter in a row's
 * code editor commits its text as that item's expression, and a per-row button opens the computed
 * value in an object browser window.
 */
using System;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using VALVINOR;
using VALVINOR.Engine;

using DynamicData;
using DynamicData.Binding;

using ReactiveUI;

using Studio.Project.Controls.Editors;
using Studio.Project.Controls.ObjectBrowser;
using Studio.Project.Helpers;
using Studio.ViewModels.ProjectScreen.Panels;
using Studio.ViewModels.ProjectScreen.Tools;
using System.Reactive.Disposables;

using UI;

namespace Studio.Views.ProjectScreen.Panels
{
    internal sealed class WatchExpressionTemplateSelector : DataTemplateSelector
    {
        public DataTemplate? ComputedValueTemplate { get; set; }
        public DataTemplate? EmptyExpressionTemplate { get; set; }
        public DataTemplate? ErrorTemplate { get; set; }
        public DataTemplate? NothingTemplate { get; set; }

        public override DataTemplate? SelectTemplate(object item, DependencyObject container)
        {
            // Anything that is not a watch item, including null, gets NothingTemplate.
            if (item is not WatchPanelItemViewModel itemViewModel)
                return NothingTemplate;

            // The blank-expression check comes first, so a blank expression shows the empty
            // template even when its ComputedValue is an exception.
            if (string.IsNullOrWhiteSpace(itemViewModel.Expression))
            {
                return EmptyExpressionTemplate;
            }
            else if (itemViewModel.ComputedValue is Exception)
            {
                return ErrorTemplate;
            }
            return ComputedValueTemplate;
        }
    }
    public partial class WatchPanelView : ReactiveUserControl<WatchPanelViewModel>
    {
        public WatchPanelView()
        {
            InitializeComponent();
            this.WhenActivated(d =>
            {
                this.OneWayBind(ViewModel, vm => vm.Items,
                    v => v.WatchDataGridPanel.ItemsSource)
                .DisposeWith(d);

                // AutoRefresh turns each item's ComputedValue change into a change-set
                // notification, so this fires for added or removed items and for re-evaluated
                // values alike.
                ViewModel.Items.ToObservableChangeSet().AutoRefresh(item => item.ComputedValue)
                .Subscribe(items =>
                {
                    var resultColumn = (DataGridTemplateColumn)this.WatchDataGridPanel.FindName("WatchResultColumn");
                    var selector = resultColumn.CellTemplateSelector;
                    // Clearing and then restoring the same selector makes the DataGrid run
                    // SelectTemplate again for existing cells; assigning the same instance
                    // directly would not register as a property change.
                    resultColumn.CellTemplateSelector = null;
                    resultColumn.CellTemplateSelector = selector;
                })
                .DisposeWith(d);

            });
        }

        private void OpenObjectBrowserButton_Click(object sender, RoutedEventArgs e)
        {
            var item = (WatchPanelItemViewModel)((Button)sender).DataContext;
            var value = item.ComputedValue;
            var explorerViewModel = new ObjectExplorerViewModel(value);
            var window = WindowHelper.CreateObjectBrowserWindow(explorerViewModel, this.GetWindow());
            // For a null value the null-conditional leaves the type part empty, giving a title
            // such as "x ()".
            window.Title = item.Expression + " (" + value?.GetType().Representation() + ")";
            window.Show();
        }

        private static readonly TraversalRequest _moveNextRequest = new TraversalRequest(FocusNavigationDirection.Next);

        private void CodeEditor_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var editor = (CodeEditor)sender;
            // Namespaces are refreshed on every key press, using Coder.DefaultNamespaces when
            // there is no view model.
            editor.Namespaces = ViewModel?.ScriptNamespaces ?? Coder.DefaultNamespaces;
            // While the completion window is open, Enter is not treated as a commit here, so
            // accepting a suggestion does not store the expression.
            if (e.Key == Key.Enter && editor.IsCompletionWindowOpen == false)
            {
                ((WatchPanelItemViewModel)editor.DataContext).Expression = editor.Text;
                editor.TextArea.MoveFocus(_moveNextRequest);
            }
        }
    }
}
