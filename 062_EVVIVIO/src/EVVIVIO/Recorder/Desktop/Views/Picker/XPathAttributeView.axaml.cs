/*
 * Connects one editable attribute row (enabled checkbox, name, value) to its view model while the
 * control is active. A value text block and a text box swap visibility on IsEditingValue; edit and
 * OK buttons drive the view model's commands, and losing focus in the text box also accepts the
 * change. One shared visibility stream, built in the constructor, decides when the edit button and
 * the script-variables flyout button appear. Every subscription is added to the activation
 * disposable, so all are released together on deactivation.
 */
namespace EVVIVIO.Recorder.Desktop.Views.Picker;

using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.ReactiveUI;
using Mvvm.ViewModels;
using ReactiveUI;

/// <summary>
/// A class that represents the view component for the <see cref="XPathAttributeViewModel"/>.
/// </summary>
public partial class XPathAttributeView : ReactiveUserControl<XPathAttributeViewModel>
{
    /// <summary>
    /// A name or value longer than this many characters (27 or more) adds the "top" class to
    /// nameStackPanel.
    /// </summary>
    private const int LongValueThreshold = 26;

    /// <summary>
    /// Built once and subscribed separately by the edit-button and script-variables bindings, so
    /// both buttons follow the same rule.
    /// </summary>
    private readonly IObservable<bool> _editButtonVisibilityObservable;

    /// <summary>
    /// Initializes a new instance of the <see cref="XPathAttributeView"/> class.
    /// </summary>
    public XPathAttributeView()
    {
        InitializeComponent();
        // Must follow InitializeComponent because it reads openScriptVariablesButton.Flyout.
        // Example: not editing, pointer has left the row, flyout still open gives true, so the
        // buttons stay visible while a variable is being picked.
        _editButtonVisibilityObservable = this.WhenAnyValue(v => v.ViewModel.IsEditingValue)
            .CombineLatest(
                this.GetObservable(IsPointerOverProperty),
                openScriptVariablesButton.Flyout.GetObservable(FlyoutBase.IsOpenProperty),
                resultSelector: (isEditing, isPointerOver, isFlyoutOpen) => 
                    !isEditing && (isPointerOver || isFlyoutOpen));
        this.WhenActivated(d =>
        {
            // Example: a 30-character value gives true and sets "top"; when both lengths drop to
            // 26 or less the class is removed.
            this.WhenAnyValue(v => v.ViewModel.Name, v => v.ViewModel.Value,
                    (name, value) => name?.Length > LongValueThreshold || value?.Length > LongValueThreshold)
                .Subscribe(isLongAttribute => nameStackPanel.Classes.Set("top", isLongAttribute)).DisposeWith(d);
            this.Bind(
                    ViewModel,
                    vm => vm.IsEnabled,
                    v => v.isEnabledCheckBox.IsChecked)
                .DisposeWith(d);
            this.Bind(
                    ViewModel,
                    vm => vm.Value,
                    v => v.valueTextBox.Text)
                .DisposeWith(d);
            this.OneWayBind(
                    ViewModel,
                    vm => vm.Name,
                    v => v.nameTextBlock.Text)
                .DisposeWith(d);
            this.OneWayBind(
                    ViewModel,
                    vm => vm.Value,
                    v => v.valueTextBlock.Text)
                .DisposeWith(d);
            this.WhenAnyValue(v => v.ViewModel.Value)
                .Subscribe(value => ToolTip.SetTip(valueTextBlock, value))
                .DisposeWith(d);
            ProcessValueEditButtonBindings(d);
            ProcessValueOkButtonBindings(d);
            ProcessValueTextBoxBindings(d);
            ProcessScriptVariablesBindings(d);
            this.OneWayBind(
                    ViewModel,
                    vm => vm.IsEditingValue,
                    v => v.valueTextBlock.IsVisible,
                    isEditing => !isEditing)
                .DisposeWith(d);
        });
    }

    private void ProcessValueTextBoxBindings(CompositeDisposable d)
    {
        this.OneWayBind(
                ViewModel,
                vm => vm.IsEditingValue,
                v => v.valueTextBox.IsVisible)
            .DisposeWith(d);
        // Focus waits until the text box has actually become visible. Take(1) focuses once per
        // edit start, and Switch drops a still-pending wait when editing starts again.
        this.WhenAnyValue(v => v.ViewModel.IsEditingValue)
            .Where(isEditing => isEditing)
            .Select(_ => valueTextBox
                .GetObservable(IsVisibleProperty)
                .Where(isVisible => isVisible)
                .Take(1))
            .Switch()
            .Do(_ => valueTextBox.Focus())
            .Subscribe()
            .DisposeWith(d);
        // Clicking away from the text box commits the edit through the same command as the OK
        // button.
        valueTextBox.GetObservable(InputElement.LostFocusEvent)
            .Select(_ => Unit.Default)
            .InvokeCommand(
                this,
                v => v.ViewModel.AcceptAttributeValueChangeCommand)
            .DisposeWith(d);
    }

    private void ProcessValueEditButtonBindings(CompositeDisposable d)
    {
        this.BindCommand(ViewModel, vm => vm.EditAttributeValueCommand, v => v.valueEditButton)
            .DisposeWith(d);
        _editButtonVisibilityObservable
            .BindTo(valueEditButton, x => x.IsVisible)
            .DisposeWith(d);
    }

    private void ProcessValueOkButtonBindings(CompositeDisposable d)
    {
        this.BindCommand(ViewModel, vm => vm.AcceptAttributeValueChangeCommand, v => v.valueOkButton)
            .DisposeWith(d);
        // The OK button is visible exactly while editing, the opposite of the edit button.
        this.WhenAnyValue(v => v.ViewModel.IsEditingValue)
            .BindTo(valueOkButton, x => x.IsVisible)
            .DisposeWith(d);
    }

    private void ProcessScriptVariablesBindings(CompositeDisposable d)
    {
        // Shown only when the edit button would be shown and at least one variable name exists.
        _editButtonVisibilityObservable
            .CombineLatest(
                this.WhenAnyValue(v => v.ViewModel.ScriptVariableNames),
                resultSelector: (isVisible, variables) => isVisible && variables.Count > 0)
            .BindTo(
                openScriptVariablesButton,
                x => x.IsVisible)
            .DisposeWith(d);
        // Choosing a variable closes the flyout; WhereNotNull keeps a cleared selection from doing
        // so.
        this.WhenAnyValue(v => v.ViewModel.SelectedVariableName)
            .WhereNotNull()
            .Do(_ => openScriptVariablesButton.Flyout.Hide())
            .Subscribe()
            .DisposeWith(d);
        // The list box items are replaced whenever the view model exposes a new collection.
        this.WhenAnyValue(v => v.ViewModel.ScriptVariableNames)
            .Do(variableNames => scriptVariablesListBox.ItemsSource = variableNames)
            .Subscribe()
            .DisposeWith(d);
        this.Bind(
                ViewModel,
                vm => vm.SelectedVariableName,
                v => v.scriptVariablesListBox.SelectedItem)
            .DisposeWith(d);
    }
}
