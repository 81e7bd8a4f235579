/*
 * Shows one of two content and template pairs through the read-only ActiveContent and
 * ActiveContentTemplate properties, picked by IsSecondaryContentActive. All five writable
 * properties share one change callback. Flipping the flag refreshes both active values. Changing a
 * content or template property refreshes only the matching active value, taken from whichever side
 * is active. A XAML child goes to PrimaryContent. The active values change only through these
 * callbacks, so they start as null, like the inputs.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace UI.Controls
{
    [ContentProperty(nameof(PrimaryContent))]
    public class ToggleableContentControl : Control
    {
        public static readonly DependencyProperty PrimaryContentProperty = DependencyProperty.Register(
            "PrimaryContent", typeof(object), typeof(ToggleableContentControl),
            new FrameworkPropertyMetadata(null, ContentPropertyChanged));

        public static readonly DependencyProperty PrimaryContentTemplateProperty = DependencyProperty.Register(
            "PrimaryContentTemplate", typeof(DataTemplate), typeof(ToggleableContentControl),
            new FrameworkPropertyMetadata(null, ContentPropertyChanged));

        public static readonly DependencyProperty SecondaryContentProperty = DependencyProperty.Register(
            "SecondaryContent", typeof(object), typeof(ToggleableContentControl),
            new FrameworkPropertyMetadata(null, ContentPropertyChanged));

        public static readonly DependencyProperty SecondaryContentTemplateProperty = DependencyProperty.Register(
            "SecondaryContentTemplate", typeof(DataTemplate), typeof(ToggleableContentControl),
            new FrameworkPropertyMetadata(null, ContentPropertyChanged));

        public static readonly DependencyProperty IsSecondaryContentActiveProperty = DependencyProperty.Register(
            "IsSecondaryContentActive", typeof(bool), typeof(ToggleableContentControl),
            new FrameworkPropertyMetadata(false, ContentPropertyChanged));
        
        /// <summary>
        /// Internal keys let only code in this assembly write the active values; everyone else
        /// reads them through the public read-only properties.
        /// </summary>
        internal static readonly DependencyPropertyKey ActiveContentPropertyKey = DependencyProperty.RegisterReadOnly(
            nameof(ActiveContent), typeof(object), typeof(ToggleableContentControl),
            new FrameworkPropertyMetadata(null));
        
        public static readonly DependencyProperty ActiveContentProperty = ActiveContentPropertyKey.DependencyProperty;
        
        
        internal static readonly DependencyPropertyKey ActiveContentTemplatePropertyKey =
            DependencyProperty.RegisterReadOnly(nameof(ActiveContentTemplate),
                typeof(DataTemplate), typeof(ToggleableContentControl),
                new FrameworkPropertyMetadata(null));
        
        public static readonly DependencyProperty ActiveContentTemplateProperty = ActiveContentTemplatePropertyKey.DependencyProperty;

        static ToggleableContentControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ToggleableContentControl),
                new FrameworkPropertyMetadata(typeof(ToggleableContentControl)));
        }

        public ToggleableContentControl()
        {
        }

        public object PrimaryContent
        {
            get => GetValue(PrimaryContentProperty);
            set => SetValue(PrimaryContentProperty, value);
        }

        public DataTemplate? PrimaryContentTemplate
        {
            get => (DataTemplate?)GetValue(PrimaryContentTemplateProperty);
            set => SetValue(PrimaryContentTemplateProperty, value);
        }

        public object? SecondaryContent
        {
            get => GetValue(SecondaryContentProperty);
            set => SetValue(SecondaryContentProperty, value);
        }

        public DataTemplate? SecondaryContentTemplate
        {
            get => (DataTemplate?)GetValue(SecondaryContentTemplateProperty);
            set => SetValue(SecondaryContentTemplateProperty, value);
        }

        public bool IsSecondaryContentActive
        {
            get => (bool)GetValue(IsSecondaryContentActiveProperty);
            set => SetValue(IsSecondaryContentActiveProperty, value);
        }

        /// <summary>
        /// Hidden from designer property browsers and marked as not a binding target, since it is
        /// only an output.
        /// </summary>
        [Browsable(false)]
        [Bindable(false)]
        public object? ActiveContent => GetValue(ActiveContentProperty);

        [Browsable(false)]
        [Bindable(false)]
        public DataTemplate? ActiveContentTemplate => (DataTemplate?)GetValue(ActiveContentTemplateProperty);

        private static void ContentPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            bool isSecondaryContentActive;
            var isContentChanged = true;
            var isTemplateChanged = true;

            // A flag change takes the new flag from the event and keeps both refresh switches
            // true, because both pairs depend on it.
            if (e.Property == IsSecondaryContentActiveProperty)
            {
                isSecondaryContentActive = e.NewValue is true;
            }
            else
            {
                // For any other property the stored flag picks the side, and only the changed
                // kind, content or template, is refreshed.
                isSecondaryContentActive = (bool)d.GetValue(IsSecondaryContentActiveProperty);
                isContentChanged = e.Property == PrimaryContentProperty || e.Property == SecondaryContentProperty;
                isTemplateChanged = e.Property == PrimaryContentTemplateProperty ||
                                    e.Property == SecondaryContentTemplateProperty;
            }

            if (isContentChanged)
            {
                // With the flag true, setting PrimaryContent recomputes ActiveContent from
                // SecondaryContent, which leaves it unchanged.
                var dependencyProperty = isSecondaryContentActive
                    ? SecondaryContentProperty
                    : PrimaryContentProperty;
                d.SetValue(ActiveContentPropertyKey, d.GetValue(dependencyProperty));
            }

            if (isTemplateChanged)
            {
                var dependencyProperty = isSecondaryContentActive
                    ? SecondaryContentTemplateProperty
                    : PrimaryContentTemplateProperty;
                d.SetValue(ActiveContentTemplatePropertyKey, d.GetValue(dependencyProperty));
            }
        }
    }
}
