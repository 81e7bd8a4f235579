/*
 * Button with extra dependency properties for an icon geometry and its style, a corner radius, a
 * border switch and a pressed-state flag, styled through a default style keyed by RaldeVoButton.
 * The button drives the pressed flag itself: a preview mouse-down sets it, and a preview mouse-up
 * or the pointer leaving clears it.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using UI.Core;

namespace UI.Controls
{
    [SuppressMessage( "ReSharper", "RedundantTypeDeclarationBody" )]
    public class RaldeVoButton : Button
    {
        static RaldeVoButton()
        {
            // IconData and CornerRadius are marked AffectsRender, so a change invalidates
            // rendering; IconStyle, IsMouseDown and IsBorderEnabled are registered without such
            // flags.
            IconDataProperty =
                DependencyProperty.Register(nameof(IconData),
                                            typeof(Geometry),
                                            typeof(RaldeVoButton),
                                            new FrameworkPropertyMetadata(default(Geometry),
                                                                          FrameworkPropertyMetadataOptions.AffectsRender));

            IconStyleProperty =
                DependencyProperty.Register(nameof(IconStyle),
                                            typeof(Style),
                                            typeof(RaldeVoButton),
                                            new FrameworkPropertyMetadata(default(Style)));

            CornerRadiusProperty =
                DependencyProperty.Register(nameof(CornerRadius),
                                            typeof(CornerRadius),
                                            typeof(RaldeVoButton),
                                            new FrameworkPropertyMetadata(default(CornerRadius),
                                                                          FrameworkPropertyMetadataOptions.AffectsRender));

            IsMouseDownProperty =
                DependencyProperty.Register(nameof(IsMouseDown),
                                            typeof(bool),
                                            typeof(RaldeVoButton),
                                            new FrameworkPropertyMetadata(false));

            IsBorderEnabledProperty =
                DependencyProperty.Register(nameof(IsBorderEnabled),
                                            typeof(bool),
                                            typeof(RaldeVoButton),
                                            new FrameworkPropertyMetadata(false));

            DefaultStyleKeyProperty.OverrideMetadata(typeof(RaldeVoButton), new FrameworkPropertyMetadata(typeof(RaldeVoButton)));
        }


        public static readonly DependencyProperty IconDataProperty;

        public Geometry IconData
        {
            get => (Geometry)GetValue(IconDataProperty);
            set => SetValue(IconDataProperty, value);
        }

        public static readonly DependencyProperty IconStyleProperty;

        public Style IconStyle
        {
            get => (Style)GetValue(IconStyleProperty);
            set => SetValue(IconStyleProperty, value);
        }

        public static readonly DependencyProperty CornerRadiusProperty;

        public CornerRadius CornerRadius
        {
            get => (CornerRadius)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }

        public static readonly DependencyProperty IsMouseDownProperty;

        /// <summary>
        /// True between a preview mouse-down and the next preview mouse-up or mouse leave on this
        /// button; it can also be set publicly.
        /// </summary>
        public bool IsMouseDown
        {
            get => (bool)GetValue(IsMouseDownProperty);
            set => SetValue(IsMouseDownProperty, value);
        }

        public static readonly DependencyProperty IsBorderEnabledProperty;

        public bool IsBorderEnabled
        {
            get => (bool)GetValue(IsBorderEnabledProperty);
            set => SetValue(IsBorderEnabledProperty, value);
        }


        /// <summary>
        /// Subscribes the pressed-state handlers each time a template is applied. Preview events
        /// tunnel, so the flag changes before the button's own bubbling mouse handling runs.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            PreviewMouseDown += HandlePreviewMouseDown;
            PreviewMouseUp   += HandlePreviewMouseUp;
            MouseLeave       += HandleMouseLeave;
        }

        /// <summary>
        /// Any mouse button sets the flag, not only the left one.
        /// </summary>
        private void HandlePreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            SetValue(IsMouseDownProperty, true);
        }

        private void HandlePreviewMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            SetValue(IsMouseDownProperty, false);
        }

        /// <summary>
        /// Clears the flag as soon as the pointer leaves, even while a mouse button is still held.
        /// </summary>
        private void HandleMouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            SetValue(IsMouseDownProperty, false);
        }
    }
}
