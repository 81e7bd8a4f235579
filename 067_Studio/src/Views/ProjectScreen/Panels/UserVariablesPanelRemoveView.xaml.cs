/*
 * Adds a remove button to each row of a variables data grid. The button shows only when its row
 * holds a real item rather than the grid's new-item placeholder. Clicks run the delete command of
 * the enclosing panel's view model. Both subscriptions end when the view deactivates.
 */
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using VALVINOR.Logic.Params;
using ReactiveUI;
using UI;
using Studio.ViewModels.ProjectScreen.Panels;

namespace Studio.Views.ProjectScreen.Panels
{
    /// <summary>
    /// Interaction logic for UserVariablesPanelRemoveView.xaml
    /// </summary>
    public partial class UserVariablesPanelRemoveView : ReactiveUserControl<Variable>
    {
        public UserVariablesPanelRemoveView()
        {
            this.InitializeComponent();
            // Ancestor lookups happen on activation rather than in the constructor, since the
            // control is only in the visual tree once loaded.
            this.WhenActivated(d =>
            {
                // whether the row is a new item placeholder
                this.FindVisualAncestor<DataGridRow>().WhenAnyValue(x => x.DataContext)
                    .WhereNotNull()
                    .Select(dataContext => dataContext != CollectionView.NewItemPlaceholder)
                    .BindTo(this, v => v.RemoveButton.Visibility)
                    .DisposeWith(d);

                // Marking the click handled stops it bubbling to the row or grid. The command is
                // invoked with Unit, carrying no parameter.
                RemoveButton.Events().Click
                    .Do(args => args.Handled = true)
                    .Select(_ => Unit.Default)
                    .WhereNotNull()
                    .InvokeCommand(
                        this.FindVisualAncestor<UserVariablesPanelView>(), v => v.ViewModel.DeleteVariableCommand)
                    .DisposeWith(d);
            });
        }
    }
}
