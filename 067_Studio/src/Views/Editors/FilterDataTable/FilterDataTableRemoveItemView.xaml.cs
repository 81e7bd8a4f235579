/*
 * Binds a delete button on a filter row to its item's DeleteItem command while the control is
 * active. The binding is passed to the activation callback, so it is released when the view
 * deactivates.
 */
using System.Windows;
using Studio.ViewModels.Editors.FilterDataTable;
using ReactiveUI;

namespace Studio.Views.Editors.FilterDataTable
{
    /// <summary>
    /// Interaction logic for FilterDataTableRemoveItemView.xaml
    /// </summary>
    public partial class FilterDataTableRemoveItemView : ReactiveUserControl<FilterDataTableItemViewModel>
    {
        public FilterDataTableRemoveItemView()
        {
            InitializeComponent();

            this.WhenActivated(d =>
            {
                d(this.BindCommand(ViewModel, vm => vm.DeleteItem, v => v.DeleteButton));
            });

        }
    }
}
