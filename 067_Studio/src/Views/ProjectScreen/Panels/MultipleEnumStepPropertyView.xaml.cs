/*
 * Edits a flags-style enum step property with a multi-select combo box. The property type feeds
 * both the list of display strings and the conversions in each direction. A value is split into
 * its non-zero members to set the selection, and the selection is ORed back into a single int for
 * the view model. All subscriptions live only while the view is active.
 */
using System.Collections.ObjectModel;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using VALVINOR.Enums;
using DynamicData;
using DynamicData.Binding;
using ReactiveUI;
using Studio.ViewModels.ProjectScreen.Panels;
using System.Linq;

namespace Studio.Views.ProjectScreen.Panels
{
    /// <summary>
    /// Interaction logic for MultipleEnumStepPropertyView.xaml
    /// </summary>
    [ViewContract(nameof(MultipleEnumStepPropertyView))]
    public partial class MultipleEnumStepPropertyView : ReactiveUserControl<StepPropertyValueEditorViewModel>
    {
        public MultipleEnumStepPropertyView()
        {
            this.InitializeComponent();

            this.WhenActivated(d =>
            {
                // Replay(1) with RefCount shares one subscription to the type, and each later
                // subscriber gets the latest type at once.
                var type = this.WhenAnyValue(x => x.ViewModel!.StepPropertyValue.Property.Type)
                    .Replay(1)
                    .RefCount();

                type.Subscribe(InitializeComboBoxes)
                    .DisposeWith(d);

                // Re-derives the selection whenever the value or the type changes.
                this.WhenAnyValue(v => v.ViewModel!.StepPropertyValue.Value)
                    .CombineLatest(type)
                    .Subscribe(tuple =>
                    {
                        var (value, enumType) = tuple;
                        var values =  Enum.GetValues(enumType);

                        foreach (var enumValue in values)
                        {
                            // A zero member would pass the mask test below for every value, so it
                            // is never offered or selected.
                            if (Convert.ToInt32(enumValue) == 0)
                            {
                                continue;
                            }

                            var displayValue = EnumHelper.GetDisplayValue((Enum)enumValue);
                            // The value is treated as a boxed int; for value 5, member 4 gives 5 &
                            // 4 = 4 and is selected, while member 2 gives 5 & 2 = 0 and is
                            // unselected.
                            if (((int)value &  (int)enumValue) == (int)enumValue)
                            {
                                MultiSelectComboBox.SelectItem(displayValue);
                            }
                            else
                            {
                                MultiSelectComboBox.UnselectItem(displayValue);
                            }
                        }
                    }
                    ).DisposeWith(d);
                
                
                // Turns the current selection into one int: selecting the members 1 and 4 yields 1
                // | 4 = 5.
                MultiSelectComboBox.SelectedItems
                        .ToObservableChangeSet()
                        .ToCollection()
                        .CombineLatest(type, (items, enumType) =>
                        {
                            // Aggregate throws on an empty sequence, so an empty selection is
                            // handled separately and yields 0.
                            if (items.Any())
                                return items.Select(x => Convert.ToInt32(EnumHelper.ConvertFromDisplayValue((string)x, enumType))).Aggregate((a,b) => a | b);

                            return 0;
                        })
                        .BindTo(
                            this,
                            v => v.ViewModel!.StepPropertyValue.Value
                        ).DisposeWith(d);
            });

        }

        /// <summary>
        /// Fills the combo box with the display strings of every non-zero member of the given enum
        /// type, the same members the selection logic above tests.
        /// </summary>
        private void InitializeComboBoxes(Type type)
        {
            var displayValues = new List<string>();


            var values =  Enum.GetValues(type);
            
            foreach (var value in values)
            {
                if (Convert.ToInt32(value) == 0)
                {
                    continue;
                }

                displayValues.Add(EnumHelper.GetDisplayValue((Enum)value));
            }

            MultiSelectComboBox.ItemsSource = displayValues;
        }
    }
}
