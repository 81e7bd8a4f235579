/*
 * Two-way binds a text box on a filter row to the item's Condition.Expression. Typed text updates
 * the expression, and changes to the expression refresh the box.
 */
using System.Windows;
using System.Windows.Controls;
using Studio.ViewModels.Editors.FilterDataTable;
using ReactiveUI;

namespace Studio.Views.Editors.FilterDataTable
{
    /// <summary>
    /// Interaction logic for FilterDataTableValueEditorView.xaml
    /// </summary>
    public partial class FilterDataTableValueEditorView : ReactiveUserControl<FilterDataTableItemViewModel>
    {
        public FilterDataTableValueEditorView()
        {
            InitializeComponent();

            this.WhenActivated(d =>
            {
                // Passing the binding to d drops the two-way link when the view deactivates.
                d(this.Bind(ViewModel,
                    vm => vm.Condition.Expression,
                    v => v.ValueEditor.Text));

            });

        }
    }
}
