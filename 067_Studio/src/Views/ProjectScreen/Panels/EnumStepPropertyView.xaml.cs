/*
 * Edits an enum-typed step property through a combo box: the items are the display strings of the
 * property's enum type, the current value is shown as its display string, and a chosen string is
 * converted back into an enum value and written to the view model. Each binding is created on
 * activation and disposed with it.
 */
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows.Controls;
using VALVINOR.Enums;
using ReactiveUI;
using Studio.ViewModels.ProjectScreen.Panels;

namespace Studio.Views.ProjectScreen.Panels
{
    /// <summary>
    /// Interaction logic for EnumStepPropertyView.xaml
    /// </summary>
    [ViewContract(nameof(EnumStepPropertyView))]
    public partial class EnumStepPropertyView : ReactiveUserControl<StepPropertyValueEditorViewModel>
    {
        public EnumStepPropertyView()
        {
            this.InitializeComponent();

            this.WhenActivated(d =>
            {
                this.OneWayBind(
                    ViewModel,
                    vm => vm.StepPropertyValue.Property.Type,
                    v => v.EnumComboBox.ItemsSource,
                    EnumHelper.GetDisplayValues
                ).DisposeWith(d);

                // The stored value is cast to Enum before lookup, so a value of any other type
                // makes the Cast operator fail the stream.
                this.WhenAnyValue(v => v.ViewModel!.StepPropertyValue.Value)
                    .Cast<Enum>()
                    .Select(EnumHelper.GetDisplayValue)
                    .BindTo(this, v => v.EnumComboBox.SelectedItem)
                    .DisposeWith(d);

                // Fires on a change of either the type or the selection; the selected item is cast
                // to string, matching the display strings supplied by the ItemsSource binding.
                this.WhenAnyValue(
                        v => v.ViewModel!.StepPropertyValue.Property.Type,
                        v => v.EnumComboBox.SelectedItem,
                        (type, item) => EnumHelper.ConvertFromDisplayValue((string)item!, type)
                    )
                    .BindTo(
                        this,
                        v => v.ViewModel!.StepPropertyValue.Value
                    )
                    .DisposeWith(d);
            });


        }
    }
}
