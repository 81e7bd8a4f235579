/*
 * Shows script parameters from the view model in a dialog, lets the user edit them, and hands the
 * edited list to the view model's save command. Saving is triggered by a left click on Save or by
 * Enter. Closing is triggered by a left click on Close or by Escape. A press anywhere in the
 * window first closes open popups unless it lands inside a date picker, then commits typed time
 * values unless it lands inside a masked text box. Before saving, path values get forward slashes
 * and string values are escaped or JSON-quoted.
 */
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.ReactiveUI;
using Avalonia.VisualTree;
using VALVINOR.Enums;
using Newtonsoft.Json;
using ReactiveUI;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using Runner.Controls;
using Runner.Core.Models.Parameters;
using Runner.Core.ViewModels.Parameters;

namespace Runner.Views.Parameters;

public partial class ParametersWindow : ReactiveWindow<ParametersViewModel>
{
    /// <summary>
    /// Subtracted from the window height to cap the scroll viewer, e.g. a height of 600 gives a
    /// MaxHeight of 460.
    /// </summary>
    private const int OffsetHeightWindow = 140;

    public ParametersWindow()
    {
        InitializeComponent();
        HotKeyManager.SetHotKey(SaveButton, new KeyGesture(Key.Enter));
        HotKeyManager.SetHotKey(CloseButton, new KeyGesture(Key.Escape));

        // Tunnel routing lets these handlers see the press on its way down to the button, ahead of
        // bubbling handlers.
        SaveButton.AddHandler(PointerPressedEvent, SaveParametersHandler, RoutingStrategies.Tunnel);
        CloseButton.AddHandler(PointerPressedEvent, CloseWindowHandler, RoutingStrategies.Tunnel);
        // Window-level tunnel handler sees every pointer press in the window before the pressed
        // control does.
        AddHandler(PointerPressedEvent, WindowPointerPressedHandler, RoutingStrategies.Tunnel);
        // The key-up path saves only with no modifier held and no parameter error flagged.
        AddHandler(KeyUpEvent, KeyUpWindowHandler, RoutingStrategies.Tunnel);

        // Bindings are disposed on deactivation, and the error state is reset on each activation.
        this.WhenActivated(d =>
        {
            this.OneWayBind(ViewModel, vm => vm.Parameters, v => v.ParametersList.ItemsSource).DisposeWith(d);
            this.OneWayBind(ViewModel, vm => vm.ErrorParameterMessage, v => v.ErrorMessage.Text).DisposeWith(d);
            // The inverted flag keeps Save disabled while a parameter error is flagged.
            this.OneWayBind(ViewModel, vm => vm.IsErrorParameter, v => v.SaveButton.IsEnabled, disabled => !disabled)
                .DisposeWith(d);
            this.Bind(ViewModel, vm => vm.IsStartup, v => v.StartupCheckBox.IsChecked)
                .DisposeWith(d);
            this.BindCommand(ViewModel, vm => vm.RestoreDefaultCommand, v => v.RestoreDefaultButton)
                .DisposeWith(d);
            //hauteur max scrollviewer selon la taille du formulaire
            ParameterScrollViewer.MaxHeight = (Height - OffsetHeightWindow);
            if(ViewModel is {})
            {
                ViewModel.IsErrorParameter = false;
                ViewModel.ErrorParameterMessage = string.Empty;
            }
        });
    }

    private void KeyUpWindowHandler(object? sender, KeyEventArgs e)
    {
        if (e is { KeyModifiers: KeyModifiers.None, Key: Key.Return } && ViewModel is { IsErrorParameter: false })
        {
            SaveParameters();
        }

        if (e is { KeyModifiers: KeyModifiers.None, Key: Key.Escape })
        {
            Close();
        }
    }

    /// <summary>
    /// Walks the Parent chain recursively and is true if any ancestor, not the control itself, is a
    /// DatePicker. It is false once a non-Control or the root is reached.
    /// </summary>
    private bool IsDatePickerSource(object? source)
    {
        if (source is not Control control || control.Parent is null)
        {
            return false;
        }

        if (control.Parent is DatePicker)
        {
            return true;
        }

        return IsDatePickerSource(control.Parent);
    }
    private bool IsMaskedTextBox(object? source)
    {
        if (source is not Control control || control.Parent is null)
        {
            return false;
        }

        if (control.Parent is MaskedTextBox)
        {
            return true;
        }

        return IsMaskedTextBox(control.Parent);
    }
    private void WindowPointerPressedHandler(object? sender, PointerPressedEventArgs e)
    {
        // Presses inside a date picker leave its calendar popup open.
        if (IsDatePickerSource(e.Source))
        {
            return;
        }

        // close calendar
        foreach (var popup in this.GetVisualDescendants().OfType<Popup>())
        {
            popup.Close();
        }

        // update time parameter item if flag enter
        if (!IsMaskedTextBox(e.Source))
        {
            foreach (var dateTimeParameterItem in this.GetVisualDescendants().OfType<DateTimeParameterItem>())
            {
                dateTimeParameterItem.UpdateTimeValue();
            }
        }
    }

    private void CloseWindowHandler(object? sender, PointerPressedEventArgs e)
    {
        // Only a left-button press closes the window.
        if (e.GetCurrentPoint(this).Properties.IsLeftButtonPressed)
        {
            Close();
        }
    }

    private void SaveParametersHandler(object? sender, PointerPressedEventArgs e)
    {
        //vérification bouton gauche
        if (e.GetCurrentPoint(this).Properties.IsLeftButtonPressed)
        {
            SaveParameters();
        }
    }

    private void SaveParameters()
    {
        var parameters = new List<ScriptParameter>();
        foreach (var item in ParametersList.Items)
        {
            if (item is ScriptParameter parameter)
            {
                // Path values get forward slashes, e.g. C:\a\b becomes C:/a/b.
                if ((parameter.Flags.HasFlag(ScriptParameterType.File) || parameter.Flags.HasFlag(ScriptParameterType.Folder)) &&
                    parameter?.Value is not null)
                {
                    parameter.Value = parameter.Value.Replace("\\", "/");
                }

                if (parameter.Parameter.Type == typeof(string))
                {
                    if (parameter.Value is { } value && !string.IsNullOrEmpty(value))
                    {
                        // Every backslash is doubled, then runs of four are collapsed back to two,
                        // so @"C:\x" becomes @"C:\\x" and an already doubled @"C:\\x" is
                        // unchanged.
                        if (value.StartsWith("@\""))
                        {
                            parameter.Value = value.Replace("\\", "\\\\");
                            parameter.Value = parameter.Value.Replace("\\\\\\\\", "\\\\");
                        }
                        // wrap values that are not already quoted as a JSON string literal
                        else if (value[0] != '\"' || value[^1] != '\"')
                        {
                            // E.g. hello becomes "hello", with any inner quotes and backslashes
                            // escaped.
                            parameter.Value = JsonConvert.SerializeObject(parameter.Value);
                        }
                    }
                }

                // Every ScriptParameter is kept, not only strings; other item types are skipped.
                parameters.Add(parameter);
            }
        }

        // With no view model, nothing is saved but the window still closes.
        ViewModel?.SaveParametersCommand.Execute(parameters);
        Close();
    }
}
