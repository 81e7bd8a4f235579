/*
 * Sets up a settings window for a GPT connection. The two combo boxes are filled with display
 * strings of enums, and a new view model is created. On activation, the type, URL, API key,
 * timeout and model fields are bound both ways. The type decides which of two settings panels is
 * shown. The save button runs the save command, and the window closes after it. Every binding is
 * disposed with the activation scope.
 */
namespace Studio.Views.GPT;
using System;
using System.Reactive.Disposables;
using ReactiveUI;
using Studio.GPT;
using Studio.ViewModels.GPT;
using UI.Controls;
using System.Windows;
using System.Windows.Controls;
using VALVINOR.Enums;
using static ChatGPT.ChatGPTModels;

public partial class GptConnectionConfigurationView
{
    public GptConnectionConfigurationView()
    {
        InitializeComponent();
        // Items are filled before the view model and bindings exist, so the selected-item bindings
        // can find a matching display string.
        InitializeComboBoxes();
        ViewModel = new GptConnectionConfigurationViewModel();

        this.WhenActivated(d =>
        {
            // The combo box holds display strings, not enum values. GetDisplayValue converts the
            // view-model value for display, and ConvertFromDisplayValue turns the selected string
            // back into GptType. The cast assumes every item is a string.
            this.Bind(ViewModel,
                    vm => vm.Type,
                    v => v.GptTypeComboBox.SelectedItem,
                    e => e.GetDisplayValue(),
                    o => ((string)o).ConvertFromDisplayValue<GptType>())
                .DisposeWith(d);

            this.Bind(ViewModel,
                    vm => vm.Url,
                    v => v.UrlTextBox.Text)
                .DisposeWith(d);

            this.Bind(ViewModel,
                vm => vm.ApiKey,
                v => v.ApiKeyTextBox.Text)
                .DisposeWith(d);

            this.Bind(ViewModel,
                vm => vm.TimeoutMs,
                v => v.TimeoutTextBox.Text)
                .DisposeWith(d);

            this.Bind(ViewModel,
                    vm => vm.Model,
                    v => v.ModelTypeComboBox.SelectedItem,
                    e => e.GetDisplayValue(),
                    o => ((string)o).ConvertFromDisplayValue<Model>())
                .DisposeWith(d);

            // At most one of the two panels is visible for a given type. Any other type collapses
            // both.
            this.OneWayBind(ViewModel,
                vm => vm.Type,
                v => v.OpenAiStackPanel.Visibility,
                t => t == GptType.OpenAi ? Visibility.Visible : Visibility.Collapsed)
                .DisposeWith(d);

            this.OneWayBind(ViewModel,
                    vm => vm.Type,
                    v => v.EvvivioGptServerStackPanel.Visibility,
                    t => t == GptType.EvvivioGpt ? Visibility.Visible : Visibility.Collapsed)
                .DisposeWith(d);
            

            this.BindCommand(ViewModel,
                    vm => vm.SaveConfigurationCommand,
                    v => v.SaveButton)
                .DisposeWith(d);

            // Close runs for each value the command emits, so the window shuts after every
            // completed save.
            ViewModel.SaveConfigurationCommand
                .Subscribe(_ => Close())
                .DisposeWith(d);
        });
    }
    
    private void InitializeComboBoxes()
    {
        (Type, ComboBox)[] comboBoxes =
        new[]
        {
            (typeof(GptType), GptTypeComboBox),
            (typeof(Model), ModelTypeComboBox)
        };

        foreach ((Type type, ComboBox comboBox) in comboBoxes)
        {
            // GetDisplayValues is called on the enum's Type, so one loop serves both combo boxes.
            comboBox.ItemsSource = type.GetDisplayValues();
        }
    }
}
