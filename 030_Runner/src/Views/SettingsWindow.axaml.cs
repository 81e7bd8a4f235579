/*
 * Shows a settings window whose theme, language, message-count and history-removal controls are
 * two-way bound to the view model, and which closes itself when the view model raises its close
 * interaction. Each activation first fills the combo boxes from enum values and writes the license
 * status, then creates the bindings, and every binding is disposed on deactivation. Return and
 * Escape are mapped to the apply and cancel buttons.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Input;
using Avalonia.ReactiveUI;
using ReactiveUI;
using Runner.Core.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Disposables;
using Runner.Converters;
using Runner.Core.Settings;
using Runner.LocalizationUI;

namespace Runner.Views;
public partial class SettingsWindow : ReactiveWindow<SettingsViewModel>
{
    public SettingsWindow()
    {
        InitializeComponent();

        // Tunnel routing lets this handler see typed text before the TextBox inserts it, so
        // marking the event handled discards the input.
        messagesCountToUploadTextBox.AddHandler(TextInputEvent, CountMessageToLoad_TextInput, RoutingStrategies.Tunnel);

        HotKeyManager.SetHotKey(applyChangesButton, new KeyGesture(Key.Return));
        HotKeyManager.SetHotKey(cancelChangesButton, new KeyGesture(Key.Escape));
        
        this.WhenActivated(d =>
        {
            RefreshComboBoxesData();
            SetLicenseStatusData();

            this.Bind(ViewModel, vm => vm.Theme, v => v.themesComboBox.SelectedItem)
                .DisposeWith(d);
            this.Bind(ViewModel, vm => vm.Language, v => v.languagesComboBox.SelectedItem)
                .DisposeWith(d);
            this.Bind(ViewModel, vm => vm.MessagesPortion, v => v.messagesCountToUploadTextBox.Text)
                .DisposeWith(d);
            this.Bind(ViewModel, vm => vm.RemoveHistoryOrder, 
                    v => v.DeleteOrderHistoryCheckBox.IsChecked)
                .DisposeWith(d);
            this.BindInteraction(ViewModel, vm => vm.CloseWindow, CloseWindowInteraction)
                .DisposeWith(d);
            this.BindCommand(ViewModel, vm => vm.ApplyChangesCommand,
                v => v.applyChangesButton)
                .DisposeWith(d);
            this.BindCommand(ViewModel, vm => vm.CancelChangesCommand,
                v => v.cancelChangesButton)
                .DisposeWith(d);

            // Once the text has stayed unchanged for 500 ms, it is replaced with the view model's
            // GetMessagePortion result, on the UI thread.
            this.WhenAnyValue(x => x.messagesCountToUploadTextBox.Text)
                .DistinctUntilChanged()
                .Throttle(TimeSpan.FromMilliseconds(500), RxApp.MainThreadScheduler)
                .Subscribe(x =>
                {
                    messagesCountToUploadTextBox.Text = ViewModel.GetMessagePortion().ToString();
                })
                .DisposeWith(d);
        });
    }

    private void CountMessageToLoad_TextInput(object? sender, TextInputEventArgs e)
    {
        // Input is rejected whole if any character is not a digit, so a pasted "12a" adds nothing;
        // null or empty text passes.
        e.Handled = e.Text is not null && !e.Text.All(char.IsDigit);
    }

    private IObservable<Unit> CloseWindowInteraction(
        IInteractionContext<Unit, Unit> interaction)
    {
        // Output is set before Close so the view model's pending Handle call completes.
        return Observable.Start(() =>
        {
            interaction.SetOutput(Unit.Default);
            Close();
        }, RxApp.MainThreadScheduler);
    }

    private void SetLicenseStatusData()
    {
        // HaveLicense is read once per activation, so a later change is not shown until
        // reactivation.
        licenseStatusTextBlock.Text = ViewModel.HaveLicense ?
            LocalizationUI.Resources.SettingsWindow_ValidLicense : LocalizationUI.Resources.SettingsWindow_LicenseNotFound;
    }

    private void RefreshComboBoxesData()
    {
        // ItemsSource cannot be assigned while Items still holds entries, so the lists are cleared
        // first.
        themesComboBox.Items.Clear();
        languagesComboBox.Items.Clear();
        existingProjectActionTypesComboBox.Items.Clear();
        themesComboBox.ItemsSource = Enum.GetValues(typeof(Theme)).Cast<Theme>().ToList();
        languagesComboBox.ItemsSource = Enum.GetValues(typeof(Language)).Cast<Language>().ToList();
        var enumValues = Enum.GetValues(typeof(ExistingProjectActionType))
            .Cast<ExistingProjectActionType>();
        // This combo box gets display names, not enum values, and has no binding; index 0 selects
        // the first enum member's name.
        List<string> itemSource = new List<string>();
        foreach (var item in enumValues)
        {
            itemSource.Add(EnumsToWordsConverter.GetProjectReplacementName(item));
        }
        existingProjectActionTypesComboBox.ItemsSource = itemSource;
        existingProjectActionTypesComboBox.SelectedIndex = 0;
    }
}
