/*
 * Shows one script parameter as a labelled checkbox, keeping its string Value in step with the
 * checkbox through a two-way binding that converts between quoted text and a bool. Its bindings
 * are made on activation and disposed on deactivation, and its flags decide whether the row is
 * visible and whether the box can be toggled.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia.ReactiveUI;
using ReactiveUI;
using Runner.Core.Models.Parameters;
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Runtime.CompilerServices;
using System.Text.Json;
using static System.Reactive.Disposables.DisposableMixins;
namespace Runner;

public partial class CheckBoxParameterItem : ReactiveUserControl<ScriptParameter>
{
    const string TrueValueParameter = "\"True\"";
    const string FalseValueParameter = "\"False\"";
    public CheckBoxParameterItem()
    {
        InitializeComponent();
        this.WhenActivated(d =>
        {
            // StringToBool fills the checkbox from Value, and BoolToString writes Value back on
            // each toggle.
            this.Bind(ViewModel, vm => vm.Value, v => v.valueCheckBox.IsChecked, StringToBool, BoolToString).DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.NameUI, v => v.nameTextBlock.Text).DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.Name, v => v.subNameTextBlock.Text).DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.Parameter.Type, v => v.typeTextBlock.Text, type => type.Name).DisposeWith(d);
            // Hidden hides the whole grid; ReadOnly, below, only disables the checkbox.
            this.OneWayBind(ViewModel, vm => vm.Flags, v => v.containerGrid.IsVisible, flags => !flags.HasFlag(VALVINOR.Enums.ScriptParameterType.Hidden)).DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.Flags, v => v.valueCheckBox.IsEnabled, flags => !flags.HasFlag(VALVINOR.Enums.ScriptParameterType.ReadOnly)).DisposeWith(d);
        });
    }
    private bool? StringToBool(string? value)
    {
        // Surrounding quotes are trimmed first, so "\"True\"" and "true" both give true; null or
        // unparsable text gives false.
        if (value != null && bool.TryParse(value.Trim('"'), out bool result))
        {
            return result;
        }
        return false;
    }
    private string BoolToString(bool? value)
    {
        // An indeterminate null is written the same as false.
        if (value == true)
        {
            return TrueValueParameter;
        }
        return FalseValueParameter;
    }
}
