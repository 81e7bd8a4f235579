/*
 * Shows a flags-style enum property as a multi-select combo box and keeps the box and the view
 * model value in step in both directions. On activation, three subscriptions share the property's
 * enum type. One fills the box with the display names of the nonzero members. One turns the stored
 * integer into a selection, and one folds the current selection back into an integer.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows.Controls;
using VALVINOR.Enums;
using DynamicData;
using DynamicData.Binding;
using JetBrains.Annotations;
using ReactiveUI;
using Splat;
using Studio.ViewModels;
using Studio.ViewModels.ProjectScreen;
using Studio.ViewModels.ProjectScreen.Panels;
using Studio.Views.Extensions;
using Studio.Views.ProjectScreen.BlockBaseViews;
using UI.Controls;

namespace Studio.Views.ProjectScreen.Panels.StepProperties.Properties.Item
{
    /// <summary>
    /// Interaktionslogik für MultipleEnumStepView.xaml.
    /// </summary>
    [ReactiveUI.ViewContract("MultipleEnumStepView")]
    public partial class MultipleEnumStepView
    {
        public MultipleEnumStepView()
        {
            InitializeComponent();
            
            this.WhenActivated(d =>
            {
                // Replay(1) with RefCount keeps one upstream subscription for all three users and
                // hands each new subscriber the latest type at once.
                var type = this.WhenAnyValue(x => x.ViewModel!.StepPropertyValue.Property.Type)
                .Replay(1)
                .RefCount();
                
                d(type.Subscribe(type => InitializeComboBoxes(type)));
                
                d(
                    this.WhenAnyValue(v => v.ViewModel!.StepPropertyValue.Value)
                        .CombineLatest(type)
                        .Subscribe(tuple => ChangeSelectionItem(tuple))
                );
                
                d(
                    MultiSelectComboBox.SelectedItems
                        .ToObservableChangeSet()
                        .ToCollection()
                        .CombineLatest(type, (items, enumType) =>
                        {
                            // Selected names are mapped back to member values and ORed, so names
                            // for 1 and 4 give 5; an empty selection yields 0, since Aggregate
                            // cannot run on an empty sequence.
                            return items.Any() ?
                                items
                                    .Select(x => Convert.ToInt32(EnumHelper.ConvertFromDisplayValue((string)x, enumType)))
                                    .Aggregate((a, b) => a | b)
                                : 0;
                        })
                        .BindTo(this, v => v.ViewModel!.StepPropertyValue.Value)
                );
            });
        }

        private void ChangeSelectionItem((object value, Type type) tuple)
        {
            var (value, type) = tuple;
            var values = Enum.GetValues(type);
            foreach (var enumValue in values)
            {
                // A zero member would pass the bit test for every value, since v & 0 equals 0, so
                // it is neither listed nor selected.
                if (Convert.ToInt32(enumValue) == 0)
                    continue;
                
                var displayValue = EnumHelper.GetDisplayValue((Enum)enumValue);
                // A member counts as selected only when all its bits are set: with value 5 and
                // members 1, 2 and 4, items 1 and 4 are selected and 2 is cleared.
                if (((int)value & (int)enumValue) == (int)enumValue)
                {
                    MultiSelectComboBox.SelectItem(displayValue);
                }
                else
                {
                    MultiSelectComboBox.UnselectItem(displayValue);
                }
            }
        }

        private void InitializeComboBoxes(Type type)
        {
            var items = new List<string>();
            var values = Enum.GetValues(type);
            foreach (var value in values)
            {
                if (Convert.ToInt32(value) == 0)
                    continue;
                
                items.Add(EnumHelper.GetDisplayValue((Enum)value));
            }
            MultiSelectComboBox.ItemsSource = items;
        }
    }
}
