/*
 * Edits a date-time script parameter as two parts: a date picker bound two-way to the view model's
 * Value, and a masked time box bound two-way to SubValue. Labels for the name, the type and the
 * visibility and enabled flags are bound one way. All bindings and subscriptions are created on
 * activation and disposed with it. Converters move between stored strings and the controls: dates
 * use invariant-culture parsing and the round-trip "o" format, and times use the "c" TimeSpan
 * format shown as hh:mm:ss. Handlers fill blank mask slots with zeros, accept pasted times, show a
 * clear button on hover and close open popups after a date is picked.
 */
#pragma warning disable 1591
#pragma warning disable 419
#pragma warning disable 1573

namespace Runner
{
    using System;
    using System.Linq;
    using System.Reactive.Disposables;
    using System.Windows.Input;
    using Avalonia;
    using Avalonia.Controls;
    using Avalonia.Input;
    using Avalonia.Interactivity;
    using Avalonia.Markup.Xaml;
    using Avalonia.ReactiveUI;
    using Avalonia.VisualTree;
    using Runner.Core.Models.Parameters;
    using Avalonia.Media;
    using System.Globalization;
    using VALVINOR.Enums;
    using Material.Styles.Assists;
    using ReactiveUI;
    using Runner.Core.Models.DesignersItems.ParametersItems;
    using Runner.Extensions;
    using Runner.ViewModels;
    using Avalonia.Controls.Primitives;
    using System.Reactive.Linq;
    
    public partial class DateTimeParameterItem :
        global::Avalonia.ReactiveUI.ReactiveUserControl<global::Runner.Core.Models.Parameters.ScriptParameter>
    {
        /// <summary>
        /// Milliseconds the selected date must stay unchanged before open popups are closed.
        /// </summary>
        private const int DelayClosePopup = 250;
        private readonly CultureInfo _cultureInfo = CultureInfo.InvariantCulture;

        public DateTimeParameterItem()
        {
            this.InitializeComponent();

            // Tunnel routing runs this handler as the press travels down to the button, before the
            // button's own handling can consume it.
            clearTimeButton.AddHandler(PointerPressedEvent, ClearTimeButtonHandler, RoutingStrategies.Tunnel);

            this.WhenActivated((d) =>
            {
                // StringToDate converts the stored string for the picker, and DateToString
                // converts a picked date back into the string that is stored.
                this.Bind(
                        ViewModel,
                        vm => vm.Value,
                        v => v.valueDatePicker.SelectedDate,
                        StringToDate,
                        DateToString)
                    .DisposeWith(d);

                // FormatTimeToString shows a "c"-format value as hh:mm:ss, and FormatStringToTime
                // passes edited text back unchanged.
                this.Bind(
                        ViewModel,
                        vm => vm.SubValue,
                        v => v.subValueTimePicker.Text,
                        FormatTimeToString,
                        FormatStringToTime)
                    .DisposeWith(d);

                this.OneWayBind(
                        ViewModel,
                        vm => vm.NameUI,
                        v => v.nameTextBlock.Text)
                    .DisposeWith(d);

                this.OneWayBind(
                        ViewModel,
                        vm => vm.Name,
                        v => v.subNameTextBlock.Text)
                    .DisposeWith(d);

                this.OneWayBind(
                        ViewModel,
                        vm => vm.Parameter.Type,
                        v => v.typeTextBlock.Text,
                        type => type.Name)
                    .DisposeWith(d);

                // A parameter flagged Invisible hides the whole container.
                this.OneWayBind(
                        ViewModel,
                        vm => vm.Flags,
                        v => v.containerGrid.IsVisible,
                        flags => !flags.HasFlag(ScriptParameterType.Invisible))
                    .DisposeWith(d);

                this.OneWayBind(
                    ViewModel,
                    vm => vm.Flags,
                    v => v.valueDatePicker.IsEnabled,
                    flags => flags.HasFlag(ScriptParameterType.Disable) == false).DisposeWith(d);

                this.OneWayBind(
                    ViewModel,
                    vm => vm.Flags,
                    v => v.subValueTimePicker.IsEnabled,
                    flags => flags.HasFlag(ScriptParameterType.Disable) == false).DisposeWith(d);

                // Each new date restarts the 250 ms wait, so popups close only once the selection
                // has settled, and the close runs on the UI thread.
                this.WhenAnyValue(v => v.valueDatePicker.SelectedDate)
                    .Throttle(TimeSpan.FromMilliseconds(DelayClosePopup), RxApp.MainThreadScheduler)
                    .Subscribe(date => { CloseAllPopup(); })
                    .DisposeWith(d);

                // Runs whenever the name label changes, including when it is first bound; a
                // disabled parameter gets a greyed clear button and time label.
                this.WhenAnyValue(x => x.subNameTextBlock.Text)
                    .Subscribe(_ =>
                    {
                        if (!ViewModel.Flags.HasFlag(ScriptParameterType.Disable)) return;
                        clearTimeButton.IsEnabled = false;
                        timeIconPath.Fill = new SolidColorBrush(Colors.Gray);
                        labelTimeTextBlock.Foreground = new SolidColorBrush(Colors.Gray);
                    });

                TextFieldAssist.SetLabel(valueDatePicker, LocalizationUI.Resources.ParameterWindow_Date);
                // Removes the context menus from the first TextBox found among the visual
                // children; if none is found, nothing else is left to do.
                var selectableTextBoxFix = this.VisualChildren.GetChild<TextBox>();
                if (selectableTextBoxFix == null) return;
                selectableTextBoxFix.ContextFlyout = null;
                selectableTextBoxFix.ContextMenu = null;
            });
        }

        /// <summary>
        /// Turns mask placeholders into zeros, so "12:_5:__" becomes "12:05:00". Text is written
        /// only when something was replaced, and the caret is then moved to the end.
        /// </summary>
        public void UpdateTimeValue()
        {
            if (string.IsNullOrEmpty(subValueTimePicker.Text)) return;

            var updateValue = subValueTimePicker.Text.Replace("_", "0");

            if (updateValue.Equals(subValueTimePicker.Text, StringComparison.OrdinalIgnoreCase)) return;
            
            subValueTimePicker.Text = updateValue;
            subValueTimePicker.CaretIndex = int.MaxValue;
        }

        private void StackPanel_PointerEntered(object? sender, PointerEventArgs e)
        {
            // The clear button stays hidden on hover for disabled parameters.
            if (ViewModel.Flags.HasFlag(ScriptParameterType.Disable)) return;
            clearTimeButton.Opacity = 0.8;
        }

        private void StackPanel_PointerExited(object? sender, PointerEventArgs e)
        {
            clearTimeButton.Opacity = 0;
        }

        private void ClearTimeButtonHandler(object? sender, PointerPressedEventArgs e)
        {
            // Only a left press clears the time; it resets the box to the empty mask with the
            // caret at the start, and marking the event handled stops further routing.
            if (!e.GetCurrentPoint(this).Properties.IsLeftButtonPressed) return;
            subValueTimePicker.CaretIndex = 0;
            subValueTimePicker.Focus();
            subValueTimePicker.Text = "__:__:__";
            e.Handled = true;
        }

        private void CloseAllPopup()
        {
            foreach (var p in this.GetVisualDescendants().OfType<Popup>())
            {
                p.Close();
            }
        }

        private async void MaskedTextBox_KeyUp(object sender, KeyEventArgs e)
        {
            // Reacts only to Ctrl+V with no other modifier.
            if (e.Key != Key.V || e.KeyModifiers != KeyModifiers.Control) return;
            var clipboard = TopLevel.GetTopLevel(this)?.Clipboard;
            if (clipboard is null) return;
            var clipboardData = await clipboard.GetTextAsync();
            if (clipboardData is null) return;
            var finalResult = clipboardData;
            
            // Pasted text is kept only if it parses in the "c" format, such as "01:30:00", and it
            // is stored as pasted, without reformatting.
            if (!TimeSpan.TryParseExact(clipboardData, "c", _cultureInfo, out _)) return;

            if (sender is MaskedTextBox textBox)
            {
                textBox.Text = finalResult;
            }
            
            ViewModel!.SubValue = finalResult;
        }

        private void MaskedTextBox_LostFocus(object? sender, RoutedEventArgs e)
        {
            // Leaving the box fills any remaining placeholders with zeros.
            if (sender is not MaskedTextBox textBox || string.IsNullOrEmpty(textBox.Text)) return;
            var result = textBox.Text.Replace("_", "0");
            textBox.Text = result;
        }

        /// <summary>
        /// A parsed value keeps only its date part at midnight, while an empty or unparseable value
        /// becomes the current local date and time.
        /// </summary>
        private DateTimeOffset? StringToDate(string value)
        {
            if (DateTime.TryParse(value, _cultureInfo, out var date))
            {
                return new DateTimeOffset(date.Date);
            }

            return new DateTimeOffset(DateTime.Now);
        }

        private string DateToString(DateTimeOffset? value)
        {
            if (value.HasValue)
            {
                // Writes the local DateTime part in round-trip format, dropping the offset; no
                // date gives an empty string.
                return value.Value.DateTime.ToString("o");
            }

            return string.Empty;
        }

        private string FormatStringToTime(string prop)
        {
            // Besides returning the text, this also writes it straight into SubValue.
            ViewModel!.SubValue = prop;
            return prop;
        }

        private string FormatTimeToString(string prop)
        {
            var strTimeResult = prop;

            // "1.02:03:04" parses as one day and two hours, but the hh:mm:ss format shows
            // "02:03:04", leaving out the days; text that does not parse is returned as it is.
            if (TimeSpan.TryParseExact(prop, "c", _cultureInfo, out var result))
            {
                strTimeResult = result.ToString(@"hh\:mm\:ss");
            }

            return strTimeResult;
        }
    }
}
