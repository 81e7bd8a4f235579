/*
 * Wraps an inner watermark text box and password box taken from the template, and shows or focuses
 * one of them depending on IsPassword. The outer control forwards focus to the active inner box
 * and keeps Password in step with the password box in both directions. It raises a bubbling
 * PasswordChanged after each change, replays root border mouse downs onto the inner boxes, and
 * mirrors keyboard focus inside the border into IsFocused. OnApplyTemplate must run before any of
 * this works: until then every part field is null, and the handlers and CaretIndex quietly do
 * nothing.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Xceed.Wpf.Toolkit;

namespace UI.Controls
{
    /// <summary>
    /// Represents a TextBox control with more functionalities over the default WPF TextBox. It can behave also as a Password field
    /// </summary>
    [TemplatePart(Name = ContentTextBoxPartName, Type = typeof(WatermarkTextBox))]
    [TemplatePart(Name = ContentPasswordBoxPartName, Type = typeof(PasswordBox))]
    [TemplatePart(Name = ClearTextButtonPartName, Type = typeof(RaldeVoButton))]
    [TemplatePart(Name = RootBorderPartName, Type = typeof(Border))]
    public sealed class RaldeVoTextBox : TextBox
    {
        private const string ContentTextBoxPartName = "PART_ContentTextBox";
        private const string ContentPasswordBoxPartName = "PART_ContentPasswordBox";
        private const string ClearTextButtonPartName = "PART_ClearTextButton";
        private const string RootBorderPartName = "PART_RootBorder";
        
        /// <summary>
        /// Bubbling routed event raised by RaisePasswordChanged after every effective change of
        /// Password, so ancestors can handle it without a reference to this control.
        /// </summary>
        public static readonly RoutedEvent PasswordChangedEvent = EventManager.RegisterRoutedEvent(nameof(PasswordChanged),RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(RaldeVoTextBox));
        public event RoutedEventHandler PasswordChanged
        {
            add => AddHandler(PasswordChangedEvent, value);
            remove => RemoveHandler(PasswordChangedEvent, value);
        }

        public static readonly DependencyProperty IconStyleProperty = DependencyProperty.Register(nameof(IconStyle), typeof(Style), typeof(RaldeVoTextBox),new FrameworkPropertyMetadata(null));
        public Style IconStyle
        {
            get => (Style)GetValue(IconStyleProperty);
            set => SetValue(IconStyleProperty, value);
        }

        public static readonly DependencyProperty IsPasswordProperty = DependencyProperty.Register(nameof(IsPassword), typeof(bool), typeof(RaldeVoTextBox), new FrameworkPropertyMetadata(false));
        public bool IsPassword
        {
            get => (bool)GetValue(IsPasswordProperty);
            set => SetValue(IsPasswordProperty, value);
        }

        public static readonly DependencyProperty KeepWatermarkOnGotFocusProperty = DependencyProperty.Register(nameof(KeepWatermarkOnGotFocus), typeof(bool), typeof(RaldeVoTextBox), new FrameworkPropertyMetadata(false));
        public bool KeepWatermarkOnGotFocus
        {
            get => (bool)GetValue(KeepWatermarkOnGotFocusProperty);
            set => SetValue(KeepWatermarkOnGotFocusProperty, value);
        }

        /// <summary>
        /// Defaults to an empty string, and CoerceText turns a null assignment into an empty
        /// string, so the getter does not return null.
        /// </summary>
        public static readonly DependencyProperty PasswordProperty = DependencyProperty.Register(nameof(Password), typeof(string), typeof(RaldeVoTextBox), new FrameworkPropertyMetadata(string.Empty, PasswordPropertyChanged, CoerceText));

        /// <summary>
        /// Runs once per effective change, whether Password was written by the password box handler
        /// or by outside code or a binding.
        /// </summary>
        private static void PasswordPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var textBox = (RaldeVoTextBox)d;
            textBox.RaisePasswordChanged();
        }

        public string Password
        {
            get => (string)GetValue(PasswordProperty);
            set => SetValue(PasswordProperty, value);
        }

        public static readonly DependencyProperty WatermarkProperty = DependencyProperty.Register(nameof(Watermark), typeof(string), typeof(RaldeVoTextBox), new FrameworkPropertyMetadata(string.Empty));
        public string Watermark
        {
            get => (string)GetValue(WatermarkProperty);
            set => SetValue(WatermarkProperty, value);
        }

        /// <summary>
        /// Written only by HandleRootBorderIsKeyboardFocusWithinChanged, so it is true while
        /// keyboard focus is anywhere inside the root border, including the inner boxes.
        /// </summary>
        public static readonly DependencyProperty IsFocusedProperty = DependencyProperty.Register(nameof(IsFocused), typeof(bool), typeof(RaldeVoTextBox), new FrameworkPropertyMetadata(false));
        public bool IsFocused
        {
            get => (bool)GetValue(IsFocusedProperty);
            set => SetValue(IsFocusedProperty, value);
        }
        public static readonly DependencyProperty IsClearTextButtonVisibleProperty = DependencyProperty.Register(nameof(IsClearTextButtonVisible), typeof(bool), typeof(RaldeVoTextBox), new FrameworkPropertyMetadata(true));
        public bool IsClearTextButtonVisible
        {
            get => (bool)GetValue(IsClearTextButtonVisibleProperty);
            set => SetValue(IsClearTextButtonVisibleProperty, value);
        }
        public static readonly DependencyProperty WatermarkTextBlockStyleProperty = DependencyProperty.Register(nameof(WatermarkTextBlockStyle), typeof(Style), typeof(RaldeVoTextBox), new FrameworkPropertyMetadata(null));
        public Style WatermarkTextBlockStyle
        {
            get => (Style)GetValue(WatermarkTextBlockStyleProperty);
            set => SetValue(WatermarkTextBlockStyleProperty, value);
        }

        /// <summary>
        /// Reads and writes the selection start of the inner text box. In password mode, or before
        /// the template is applied, it reads 0 and writes are ignored. Setting 3 selects a
        /// zero-length range at index 3, which puts the caret after the third character.
        /// </summary>
        public int CaretIndex
        {
            get => IsPassword ? 0 : (_contentTextBox?.SelectionStart ?? 0);
            set
            {
                if (!IsPassword)
                {
                    _contentTextBox?.Select(value, 0);
                }
            }
        }

        private WatermarkTextBox? _contentTextBox;
        private PasswordBox? _contentPasswordBox;
        private RaldeVoButton? _clearTextButton;
        private Border? _rootBorder;
        /// <summary>
        /// Set only while HandleRootBorderMouseDown is replaying an event, so that the same handler
        /// does not replay it again.
        /// </summary>
        private bool _isReplayingRootBorderMouseDown;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Parts are cast directly, so a part of the wrong type throws here. A missing part
            // gives null, and the code that uses it is skipped.
            _contentTextBox = (WatermarkTextBox)GetTemplateChild(ContentTextBoxPartName);
            _contentPasswordBox = (PasswordBox)GetTemplateChild(ContentPasswordBoxPartName);
            _clearTextButton = (RaldeVoButton)GetTemplateChild(ClearTextButtonPartName);
            _rootBorder = (Border)GetTemplateChild(RootBorderPartName);

            if (_contentPasswordBox is not null)
            {
                _contentPasswordBox.PasswordChanged += HandleContentPasswordBoxPasswordChanged;
            }

            if (_clearTextButton is not null)
            {
                _clearTextButton.Click += HandleClearTextButtonClick;
            }

            if (_rootBorder is not null)
            {
                _rootBorder.MouseDown += HandleRootBorderMouseDown;
                _rootBorder.IsKeyboardFocusWithinChanged += HandleRootBorderIsKeyboardFocusWithinChanged;
            }
        }
        
        /// <summary>
        /// When focus lands on the outer control itself, it is passed to the active inner box on a
        /// later dispatcher pass, so the current focus change can finish first. The base handler is
        /// skipped in that case. Focus events that bubble up from inner elements go to the base
        /// handler.
        /// </summary>
        protected override void OnGotFocus(RoutedEventArgs e)
        {
            if (Equals(e.OriginalSource, this))
            {
                Dispatcher.BeginInvoke(() =>
                {
                    if (IsPassword)
                    {
                        _contentPasswordBox?.Focus();
                    }
                    else
                    {
                        _contentTextBox?.Focus();
                    }
                });
            }
            else
            {
                base.OnGotFocus(e);
            }
        }

        /// <summary>
        /// Only lost-focus events that come from the inner boxes reach the base handler. The outer
        /// control losing focus while handing it to an inner box is ignored.
        /// </summary>
        protected override void OnLostFocus(RoutedEventArgs e)
        {
            if (Equals(e.OriginalSource, _contentTextBox) || Equals(e.OriginalSource, _contentPasswordBox))
            {
                base.OnLostFocus(e);
            }
        }
        
        /// <summary>
        /// Unless AcceptsTab is set, Shift+Tab moves focus backward from here and is marked
        /// handled. The base handler still runs afterwards.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (!AcceptsTab && e.KeyboardDevice.Modifiers.HasFlag(ModifierKeys.Shift) && e.KeyboardDevice.IsKeyDown(Key.Tab))
            {
                this.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                e.Handled = true;
            }

            base.OnPreviewKeyDown(e);
        }
        
        /// <summary>
        /// Assigning Password fires PasswordPropertyChanged and then RaisePasswordChanged. There
        /// the box already holds the same text, so it is not written back.
        /// </summary>
        private void HandleContentPasswordBoxPasswordChanged(object sender, RoutedEventArgs e)
        {
            if (_contentPasswordBox is not null)
            {
                Password = _contentPasswordBox.Password;
            }
        }

        /// <summary>
        /// Clearing the password box raises its PasswordChanged event, which empties Password
        /// through HandleContentPasswordBoxPasswordChanged.
        /// </summary>
        private void HandleClearTextButtonClick(object sender, RoutedEventArgs e)
        {
            _contentTextBox?.Clear();
            _contentPasswordBox?.Clear();
        }

        /// <summary>
        /// The same event args are raised on both inner boxes. If a replayed event bubbles back to
        /// the root border, the flag makes this handler return at once. The finally block resets
        /// the flag even if a handler throws.
        /// </summary>
        private void HandleRootBorderMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (_isReplayingRootBorderMouseDown)
            {
                return;
            }

            _isReplayingRootBorderMouseDown = true;
            try
            {
                _contentTextBox?.RaiseEvent(e);
                _contentPasswordBox?.RaiseEvent(e);
            }
            finally
            {
                _isReplayingRootBorderMouseDown = false;
            }
        }

        private void HandleRootBorderIsKeyboardFocusWithinChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            IsFocused = _rootBorder is not null && _rootBorder.IsKeyboardFocusWithin;
        }

        /// <summary>
        /// When Password was set from outside, the value is pushed into the password box. That
        /// write raises the box's PasswordChanged, which assigns the same value back to Password.
        /// Because the value is unchanged, no second change callback runs. The routed event is then
        /// raised in either case.
        /// </summary>
        private void RaisePasswordChanged()
        {
            if (_contentPasswordBox is not null && !string.Equals(_contentPasswordBox.Password, Password))
            {
                // This is workaround to sync boxes, if they lost their value during text changes
                _contentPasswordBox.Password = Password;
            }

            RaiseEvent(new RoutedEventArgs(PasswordChangedEvent, this));
        }

        /// <summary>
        /// Coercion callback for Password: null becomes an empty string, and any other value passes
        /// through unchanged.
        /// </summary>
        private static object CoerceText(DependencyObject d, object value)
        {
            if (value is null)
            {
                return string.Empty;
            }

            return value;
        }
    }
}
