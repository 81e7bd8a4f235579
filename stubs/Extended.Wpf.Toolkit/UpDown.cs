// Stands in for Xceed.Wpf.Toolkit's numeric up-downs (IntegerUpDown, DoubleUpDown): a text box whose value the
// arrow keys and the mouse wheel step by Increment, kept between Minimum and Maximum.
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Xceed.Wpf.Toolkit.Primitives
{
    public abstract class UpDownBase<T> : TextBox where T : struct, IComparable<T>
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(nameof(Value), typeof(T?), typeof(UpDownBase<T>),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, _) => ((UpDownBase<T>)d).ShowValue(), (d, v) => ((UpDownBase<T>)d).Clamp((T?)v)));

        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register(nameof(Minimum), typeof(T?), typeof(UpDownBase<T>), new PropertyMetadata(null));
        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register(nameof(Maximum), typeof(T?), typeof(UpDownBase<T>), new PropertyMetadata(null));

        protected UpDownBase()
        {
            LostFocus += (_, _) => ReadText();
        }

        public T? Value { get => (T?)GetValue(ValueProperty); set => SetValue(ValueProperty, value); }
        public T? Minimum { get => (T?)GetValue(MinimumProperty); set => SetValue(MinimumProperty, value); }
        public T? Maximum { get => (T?)GetValue(MaximumProperty); set => SetValue(MaximumProperty, value); }

        protected abstract T Step(T value, int direction);

        protected abstract bool TryParse(string text, out T value);

        private object? Clamp(T? value)
        {
            if (value is not { } v) return null;
            if (Minimum is { } min && v.CompareTo(min) < 0) return min;
            if (Maximum is { } max && v.CompareTo(max) > 0) return max;
            return v;
        }

        private void ShowValue() => Text = Value is IFormattable f ? f.ToString(null, CultureInfo.CurrentCulture) : string.Empty;

        /// <summary>Takes the typed text as the value; text that is no number puts the value back.</summary>
        private void ReadText()
        {
            if (string.IsNullOrWhiteSpace(Text)) Value = null;
            else if (TryParse(Text, out var parsed)) Value = parsed;
            ShowValue();
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (e.Key is Key.Up or Key.Down)
            {
                ReadText();
                Value = Step(Value ?? default, e.Key == Key.Up ? 1 : -1);
                e.Handled = true;
            }
            else if (e.Key == Key.Enter)
            {
                ReadText();
            }

            base.OnPreviewKeyDown(e);
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            if (IsKeyboardFocusWithin)
            {
                ReadText();
                Value = Step(Value ?? default, Math.Sign(e.Delta));
                e.Handled = true;
            }

            base.OnMouseWheel(e);
        }
    }
}

namespace Xceed.Wpf.Toolkit
{
    public class IntegerUpDown : Primitives.UpDownBase<int>
    {
        public int Increment { get; set; } = 1;

        protected override int Step(int value, int direction) => value + direction * Increment;

        protected override bool TryParse(string text, out int value) => int.TryParse(text, NumberStyles.Integer, CultureInfo.CurrentCulture, out value);
    }

    public class DoubleUpDown : Primitives.UpDownBase<double>
    {
        public double Increment { get; set; } = 1;

        protected override double Step(double value, int direction) => value + direction * Increment;

        protected override bool TryParse(string text, out double value) => double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out value);
    }
}
