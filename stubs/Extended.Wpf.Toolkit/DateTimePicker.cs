// Stands in for Xceed.Wpf.Toolkit.DateTimePicker: a text box showing the date and time, and a drop-down calendar
// (IsOpen) whose chosen day replaces the date and keeps the time.
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Calendar = System.Windows.Controls.Calendar;

namespace Xceed.Wpf.Toolkit
{
    public enum DateTimeFormat { ShortTime, LongTime }

    public class DateTimePicker : Control
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(nameof(Value), typeof(DateTime?), typeof(DateTimePicker),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, _) => ((DateTimePicker)d).ShowValue()));

        public static readonly DependencyProperty IsOpenProperty = DependencyProperty.Register(nameof(IsOpen), typeof(bool), typeof(DateTimePicker),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(nameof(Text), typeof(string), typeof(DateTimePicker),
            new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, _) => ((DateTimePicker)d).OnTextChanged()));

        private readonly TextBox _textBox = new();
        private readonly Calendar _calendar = new();
        private readonly Popup _popup;
        private readonly DockPanel _panel;
        private bool _updating;
        private string? _shownText;

        public DateTimePicker()
        {
            _textBox.SetBinding(TextBox.TextProperty, new System.Windows.Data.Binding(nameof(Text)) { Source = this, Mode = System.Windows.Data.BindingMode.TwoWay });
            var toggle = new ToggleButton { Content = "▾", Padding = new Thickness(4, 0, 4, 0) };
            toggle.SetBinding(ToggleButton.IsCheckedProperty, new System.Windows.Data.Binding(nameof(IsOpen)) { Source = this, Mode = System.Windows.Data.BindingMode.TwoWay });
            _popup = new Popup { Child = _calendar, PlacementTarget = _textBox, StaysOpen = false };
            _popup.SetBinding(Popup.IsOpenProperty, new System.Windows.Data.Binding(nameof(IsOpen)) { Source = this, Mode = System.Windows.Data.BindingMode.TwoWay });
            _calendar.SelectedDatesChanged += (_, _) =>
            {
                if (_updating || _calendar.SelectedDate is not { } day) return;
                Value = day.Date + (Value?.TimeOfDay ?? TimeSpan.Zero);
                if (AutoCloseCalendar) IsOpen = false;
            };
            _textBox.KeyDown += (_, e) => { if (e.Key == System.Windows.Input.Key.Enter) ReadText(); };
            _textBox.LostFocus += (_, _) => ReadText();
            DockPanel.SetDock(toggle, Dock.Right);
            var panel = new DockPanel { Children = { toggle, _textBox, _popup } };
            AddVisualChild(panel);
            AddLogicalChild(panel);
            _panel = panel;
        }

        public DateTime? Value { get => (DateTime?)GetValue(ValueProperty); set => SetValue(ValueProperty, value); }

        public bool IsOpen { get => (bool)GetValue(IsOpenProperty); set => SetValue(IsOpenProperty, value); }

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }

        /// <summary>Whether picking a day closes the drop-down.</summary>
        public bool AutoCloseCalendar { get; set; }

        /// <summary>How Text shows the time after the (short) date.</summary>
        public DateTimeFormat TimeFormat { get; set; } = DateTimeFormat.ShortTime;

        /// <summary>When set, typed text becomes the value on Enter (or leaving the box), not on each keystroke.</summary>
        public bool UpdateValueOnEnterKey { get; set; }

        protected override int VisualChildrenCount => 1;

        protected override System.Windows.Media.Visual GetVisualChild(int index) => _panel;

        protected override Size MeasureOverride(Size constraint)
        {
            _panel.Measure(constraint);
            return _panel.DesiredSize;
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            _panel.Arrange(new Rect(arrangeBounds));
            return arrangeBounds;
        }

        private void ShowValue()
        {
            if (_updating) return;
            _updating = true;
            Text = Value is { } value
                ? value.ToString("d", CultureInfo.CurrentCulture) + " " + value.ToString(TimeFormat == DateTimeFormat.LongTime ? "T" : "t", CultureInfo.CurrentCulture)
                : string.Empty;
            _shownText = Text;
            _calendar.SelectedDate = Value?.Date;
            _calendar.DisplayDate = Value ?? DateTime.Today;
            _updating = false;
        }

        private void OnTextChanged()
        {
            if (!UpdateValueOnEnterKey) ReadText();
        }

        /// <summary>Typed text that reads as a date sets Value; empty text clears it.</summary>
        private void ReadText()
        {
            // The text as last shown: reading it back would drop what the format leaves out (e.g. seconds).
            if (_updating || Text == _shownText) return;
            if (string.IsNullOrWhiteSpace(Text)) Value = null;
            else if (DateTime.TryParse(Text, CultureInfo.CurrentCulture, DateTimeStyles.None, out var parsed)) Value = parsed;
        }
    }
}
