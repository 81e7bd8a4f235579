/*
 * Defines the button placed in the script toolbar, with a pin toggle inside its template. Each
 * instance attaches its own RepositionBehavior in the constructor, using the toolbar's shared
 * animation duration. ScriptToolbarButtonsPresenter then uses this behavior to move the button.
 * Toggling the pin part or setting IsPinned raises the internal PinnedStateChanged event, which
 * the presenter subscribes to. Setting AlwaysPinned to true forces IsPinned to true.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Microsoft.Xaml.Behaviors;
using UI.Behaviors;

namespace UI.Controls
{
    [TemplatePart(Name = PinButtonPartName, Type = typeof(Button))]
    public class ScriptToolbarButton : Button
    {
        public static readonly DependencyProperty IconStyleProperty =
            DependencyProperty.Register(nameof(IconStyle), typeof(Style), typeof(ScriptToolbarButton), new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty IsPinnedProperty =
            DependencyProperty.Register(nameof(IsPinned), typeof(bool), typeof(ScriptToolbarButton), new FrameworkPropertyMetadata(false, HandleIsPinnedPropertyChanged));

        public static readonly DependencyProperty AlwaysPinnedProperty =
            DependencyProperty.Register(nameof(AlwaysPinned), typeof(bool), typeof(ScriptToolbarButton), new FrameworkPropertyMetadata(false, HandleAlwaysPinnedPropertyChanged));

        public static readonly DependencyProperty MouseOverBackgroundProperty =
            DependencyProperty.Register(nameof(MouseOverBackground), typeof(Brush), typeof(ScriptToolbarButton), new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty IsParentExpandedProperty =
            DependencyProperty.Register(nameof(IsParentExpanded), typeof(bool), typeof(ScriptToolbarButton), new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty CornerRadiusProperty =
            DependencyProperty.Register(nameof(CornerRadius), typeof(CornerRadius), typeof(ScriptToolbarButton), new FrameworkPropertyMetadata());

        private const string PinButtonPartName = "PART_PinButton";
        private Button? _pinButton;

        /// <summary>
        /// The behavior is created and attached here, so it exists before the button is added to a
        /// panel. The presenter reads it straight from RepositionBehavior or looks it up among the
        /// attached behaviors.
        /// </summary>
        public ScriptToolbarButton()
        {
            RepositionBehavior = new RepositionBehavior
            {
                MinXOffset = double.NegativeInfinity,
                AnimationKeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(ScriptToolbar.AnimationDurationMillis))
            };

            Interaction.GetBehaviors(this).Add(RepositionBehavior);
        }

        static ScriptToolbarButton()
        {
            // Makes WPF look up the default template keyed by this type instead of the plain
            // Button style. This template must supply PART_PinButton for pinning to work.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ScriptToolbarButton), new FrameworkPropertyMetadata(typeof(ScriptToolbarButton)));
        }

        public Style? IconStyle
        {
            get => (Style?)GetValue(IconStyleProperty);
            set => SetValue(IconStyleProperty, value);
        }

        public bool IsPinned
        {
            get => (bool)GetValue(IsPinnedProperty);
            set => SetValue(IsPinnedProperty, value);
        }

        public bool AlwaysPinned
        {
            get => (bool)GetValue(AlwaysPinnedProperty);
            set => SetValue(AlwaysPinnedProperty, value);
        }

        public Brush? MouseOverBackground
        {
            get => (Brush?)GetValue(MouseOverBackgroundProperty);
            set => SetValue(MouseOverBackgroundProperty, value);
        }

        public bool IsParentExpanded
        {
            get => (bool)GetValue(IsParentExpandedProperty);
            set => SetValue(IsParentExpandedProperty, value);
        }

        public CornerRadius CornerRadius
        {
            get => (CornerRadius)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }

        /// <summary>
        /// Public for reading so the presenter can move the button. Set only in the constructor.
        /// </summary>
        public RepositionBehavior RepositionBehavior { get; private set; }

        /// <summary>
        /// Raised with the new pin state. Dependency property semantics mean it fires only when
        /// IsPinned actually changes value.
        /// </summary>
        internal event EventHandler<bool>? PinnedStateChanged;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _pinButton = (Button?)GetTemplateChild(PinButtonPartName);

            if (_pinButton != null)
            {
                // If the template lacks the pin part, the button can still be pinned by setting
                // IsPinned directly.
                _pinButton.Click += HandlePinButtonClick;
            }
        }

        private void HandlePinButtonClick(object sender, RoutedEventArgs e)
        {
            IsPinned = !IsPinned;
            // The pin button's Click is the same bubbling routed event as this button's Click.
            // Marking it handled keeps a pin toggle from also reaching Click handlers on this
            // button and its ancestors.
            e.Handled = true;
        }

        private static void HandleIsPinnedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var button = (ScriptToolbarButton)d;
            // Forwards the change to the presenter, which re-lays out the collapsed toolbar.
            button.PinnedStateChanged?.Invoke(button, (bool)e.NewValue);
        }

        private static void HandleAlwaysPinnedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var button = (ScriptToolbarButton)d;
            // Only a change to true has an effect. Setting AlwaysPinned back to false leaves
            // IsPinned as it is.
            if ((bool)e.NewValue)
            {
                button.IsPinned = true;
            }
        }
    }
}
