/*
 * Editor view for a data-table filter. Two buttons choose the filtering mode, a grid shows the
 * items, and buttons add items, clear them and accept the changes. The window title, Esc key and
 * closing behaviour are also tied to the view model. Everything is set up on activation and
 * released when the view deactivates.
 */
using Studio.ViewModels.Editors.FilterDataTable;
using System.Windows;
using System.Windows.Controls;
using ReactiveUI;
using Activities.BaseCollections.DataTable.Logic.Enums;

namespace Studio.Views.Editors.FilterDataTable
{
    /// <summary>
    /// Interaction logic for FilterDataTableView.xaml
    /// </summary>
    public partial class FilterDataTableView : ReactiveUserControl<FilterDataTableViewModel>, IEditorView
    {
        public FilterDataTableView()
        {
            InitializeComponent();

            this.WhenActivated(d =>
            {
                // IsChecked is bool?, so only true maps to Excluding. False and null both map to
                // Including.
                d(this.Bind(ViewModel, 
                    vm => vm.FilteringMode, 
                    v => v.ExcludingButton.IsChecked,
                    mode => mode == FilteringMode.Excluding, 
                    isChecked => isChecked == true ? 
                        FilteringMode.Excluding : FilteringMode.Including));

                // This binding mirrors the one above. When the mode is Excluding, this button
                // reads unchecked, so the two buttons always show opposite states.
                d(this.Bind(ViewModel,
                    vm => vm.FilteringMode,
                    v => v.IncludingButton.IsChecked,
                    mode => mode == FilteringMode.Including,
                    isChecked => isChecked == true ?
                        FilteringMode.Including : FilteringMode.Excluding));

                // One-way only: the grid shows Items but never assigns a collection back to the
                // view model.
                d(this.OneWayBind(ViewModel, vm => vm.Items, v => v.DataGrid.ItemsSource));

                d(this.BindCommand(ViewModel, vm => vm.AddNew, v => v.AddNewButton));
                d(this.BindCommand(ViewModel, vm => vm.ClearAll, v => v.ClearAllButton));

                d(this.BindCommand(ViewModel, vm => vm.AcceptChangesCommand, v => v.OkButton));

                // Each helper below returns a disposable. Passing it to d releases it along with
                // the bindings.
                d(this.BindWindowTitleToEditorName(ViewModel));

                d(this.BindCloseWindowOnEscKey(ViewModel));

                d(this.BindClosingEditorWindowLogic(ViewModel));

                d(this.BindForceCloseEditorWindowInteraction(ViewModel));

                d(this.BindClosingEditorDialogInteraction(ViewModel));
            });
        }

        public bool ForceClose { get; set; }
    }
}
