/*
 * Shows the view model's errors in a grid and keeps the selected row and the errors and warnings
 * check boxes in two-way sync with the view model. A left double-click on the grid runs the
 * selected item's navigation command. All bindings are created on activation and disposed with it.
 */
using ReactiveUI;
using System.Collections;
using System.Collections.ObjectModel;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Studio.ViewModels.ProjectScreen.Panels;

namespace Studio.Views.ProjectScreen.Panels
{
    /// <summary>
    /// Логика взаимодействия для ErrorPanelView.xaml
    /// </summary>
    public partial class ErrorPanelView : ReactiveUserControl<ErrorPanelViewModel>
    {
        public ErrorPanelView()
        {
            this.WhenActivated(d =>
            {
                this.OneWayBind<ErrorPanelViewModel, ErrorPanelView, ReadOnlyObservableCollection<ErrorItemViewModel>, IEnumerable>(ViewModel,
                    vm => vm.Exceptions,
                    v => v.ErrorDataGrid.ItemsSource)
                    .DisposeWith(d);

                // This binding is two-way, so the row picked by the first click of a double-click
                // is already the view model's SelectedItem when the command fires.
                this.Bind(ViewModel,
                    vm => vm.SelectedItem,
                    v => v.ErrorDataGrid.SelectedItem)
                    .DisposeWith(d);

                this.Bind(ViewModel,
                    vm => vm.ShowErrors,
                    v => v.ErrorsIsVisible.IsChecked)
                    .DisposeWith(d);

                this.Bind(ViewModel,
                    vm => vm.ShowWarnings,
                    v => v.WarningsIsVisible.IsChecked)
                    .DisposeWith(d);

                // Double-clicks with any button other than the left are dropped. Each remaining
                // click becomes a Unit that invokes the command of whichever item is selected at
                // that moment.
                ErrorDataGrid.Events()
                    .MouseDoubleClick
                    .Where(args => args.ChangedButton == MouseButton.Left)
                    .Select(args => Unit.Default)
                    .InvokeCommand(this, v => v.ViewModel.SelectedItem.NavigateToStep)
                    .DisposeWith(d);
            });
            InitializeComponent();
        }
    }
}
