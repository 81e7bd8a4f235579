/*
 * Edits one enum value through a combo box that lists display strings instead of enum members. The
 * value is turned into its display string to select an item, and the selected string is converted
 * back with the property's type and written to the value, so both directions go through
 * EnumHelper.
 */
using VALVINOR.Enums;
using ReactiveUI;
using Studio.ViewModels.ProjectScreen.Panels;
using Studio.Views.ProjectScreen.Panels.StepProperties;
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows.Controls;

namespace Studio.Views.ProjectScreen.Panels.StepProperties.Properties.Item
{
    [ViewContract("EnumStepListItemView")]
    public partial class EnumStepListItemView : ReactiveUserControl<StepPropertyValueEditorViewModel>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EnumStepListItemView"/> class.
        /// </summary>
        public EnumStepListItemView()
        {
            this.InitializeComponent();
            this.WhenActivated(d =>
            {
                // The item list is built from the property's Type, so the options follow that enum
                // type.
                this.OneWayBind(ViewModel, vm => vm.StepPropertyValue.Property.Type, v => v.EnumComboBox.ItemsSource, EnumHelper.GetDisplayValues)
                    .DisposeWith(d);
                // Cast throws an InvalidCastException if the stored value is not an Enum.
                this.WhenAnyValue(v => v.ViewModel.StepPropertyValue.Value)
                    .Cast<Enum>()
                    .Select(EnumHelper.GetDisplayValue)
                    .BindTo(this, v => v.EnumComboBox.SelectedItem)
                    .DisposeWith(d);
                // This fires again when either the type or the selection changes. The cast to
                // string holds because the items are display strings.
                this.WhenAnyValue(v => v.ViewModel.StepPropertyValue.Property.Type,
                                  v => v.EnumComboBox.SelectedItem,
                                  (type, item) => EnumHelper.ConvertFromDisplayValue((string)item, type))
                    .BindTo(this, v => v.ViewModel.StepPropertyValue.Value)
                    .DisposeWith(d);
            });
        }
    }
}
