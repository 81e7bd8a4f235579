/*
 * Shows one script parameter as a labelled text box and, for non-string types, strips characters
 * that cannot form a number while the user types. Bindings made on each activation, and disposed
 * with it, tie the box to the parameter's JSON value and let its flags hide the row or lock the
 * box. TextChanging filters the text through AdditionalValidate and writes the result back,
 * setting _holdCaret, which the TextChanged handler then consumes to step the caret.
 */
using System;
using System.Reactive.Disposables;
using System.Text;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;
using Avalonia.Markup.Xaml;
using Avalonia.ReactiveUI;
using VALVINOR.Enums;
using ReactiveUI;
using Runner.Core.Models.Parameters;

namespace Runner.Controls.Parameters;

    public partial class TextParameterItem : ReactiveUserControl<ScriptParameter>
    {
        /// <summary>
        /// Character sets used by TextBox_TextChanging; any parameter type other than string or
        /// double gets the integer set.
        /// </summary>
        private const string AllowedInt = "0123456789-";
        private const string AllowedDouble = "0123456789-.eE";
        /// <summary>
        /// Set when TextChanging rejects a character and cleared by the next TextChanged that sees
        /// non-empty text.
        /// </summary>
        private bool _holdCaret;

        public TextParameterItem()
        {
            InitializeComponent();

            this.WhenActivated(d =>
            {
                // Two-way, so text that survives filtering flows back into ValueJson.
                this.Bind(ViewModel, vm => vm.ValueJson, v => v.valueTextBox.Text).DisposeWith(d);
                this.OneWayBind(ViewModel, vm => vm.NameUI, v => v.nameTextBlock.Text).DisposeWith(d);
                this.OneWayBind(ViewModel, vm => vm.Name, v => v.subNameTextBlock.Text).DisposeWith(d);
                this.OneWayBind(ViewModel, vm => vm.Parameter.Type, v => v.typeTextBlock.Text, type => type.Name).DisposeWith(d);
                // Hidden hides the whole row; Locked, in the next two bindings, disables the box
                // and greys its background.
                this.OneWayBind(ViewModel, vm => vm.Flags, v => v.containerGrid.IsVisible, flags => !flags.HasFlag(ScriptParameterType.Hidden)).DisposeWith(d);
                this.OneWayBind(ViewModel, vm => vm.Flags, v => v.valueTextBox.IsEnabled, flags => !flags.HasFlag(ScriptParameterType.Locked)).DisposeWith(d);
                this.OneWayBind(ViewModel, vm => vm.Flags, v => v.valueTextBox.Background, flags => flags.HasFlag(ScriptParameterType.Locked) ? new SolidColorBrush(Colors.LightGray) : new SolidColorBrush(Colors.Transparent)).DisposeWith(d);
            });
        }

        private void TextBox_TextChanging(object sender, TextChangingEventArgs e)
        {
            // String parameters and empty text pass through unfiltered.
            if (ViewModel is null || ViewModel.Parameter.Type == typeof(string) || sender is not TextBox { Text.Length: > 0 } tb)
                return;
            
            var originalText = tb.Text!;
            var newText = new StringBuilder();
            var oldCaretIndex = tb.CaretIndex;
            var lostCharCount = 0;

            var allowed = AllowedInt;
            if (ViewModel.Parameter.Type == typeof(double))
            {
                allowed = AllowedDouble;
            }

            for (var i = 0; i < originalText.Length; i++)
            {
                var ch = originalText[i];
                var isAddChar = allowed.Contains(ch);

                // Applies rules that depend on position or on characters already kept, e.g.
                // "1.2.3" becomes "1.23" and "1e5E2" becomes "1e52".
                isAddChar = AdditionalValidate(newText, i, ch, isAddChar);

                if (isAddChar)
                {
                    newText.Append(ch);
                }
                else
                {
                    _holdCaret = true;
                    if (originalText.Length + lostCharCount < oldCaretIndex)
                    {
                        lostCharCount++;
                    }
                }
            }

            var newTextString = newText.ToString();
            // Rewrites only when something was dropped, and marks the event handled.
            if (newTextString != originalText)
            {
                tb.Text = newTextString;
                tb.CaretIndex = oldCaretIndex - lostCharCount;
                e.Handled = true;
            }
        }
        
        private static bool AdditionalValidate(StringBuilder newText, int i, char ch, bool isAddChar)
        {
            // i indexes the unfiltered text, so a minus is kept only as its very first character:
            // "-5-" becomes "-5".
            if (ch == '-' && i != 0)
            {
                isAddChar = false;
            }

            if (ch == '.' && newText.ToString().Contains('.'))
            {
                isAddChar = false;
            }

            if (ch == 'e' || ch == 'E')
            {
                // Case-insensitive, so one exponent marker of either case blocks a second.
                if (newText.ToString().Contains('E', StringComparison.OrdinalIgnoreCase))
                {
                    isAddChar = false;
                }
            }

            return isAddChar;
        }

        private void TextBox_TextChanged(object? sender, TextChangedEventArgs e)
        {
            if (_holdCaret && !string.IsNullOrEmpty(valueTextBox.Text))
            {
                _holdCaret = false;
                // Steps the caret back one position unless it sits at the end of the text.
                if (valueTextBox.CaretIndex != valueTextBox.Text.Length)
                    valueTextBox.CaretIndex -= 1;
            }
        }
    }
