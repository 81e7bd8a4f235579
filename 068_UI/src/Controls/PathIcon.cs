/*
 * Declares a templatable icon control that carries a geometry, a stretch mode and a stroke switch
 * as dependency properties. Its default style key points at this type, so its look comes from a
 * style keyed by PathIcon. Stretch defaults to None and IsStroked to false, and IsStroked is
 * registered without any metadata flags.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Media;
using UI.Core;

namespace UI.Controls
{
    [SuppressMessage( "ReSharper", "RedundantTypeDeclarationBody" )]
    public sealed partial class PathIcon : System.Windows.Controls.Control
    {
        #region Constructor
        static PathIcon()
        {
            DataProperty =
                DependencyProperty.Register(nameof(Data),
                                            typeof(System.Windows.Media.Geometry),
                                            typeof(PathIcon),
                                            new FrameworkPropertyMetadata(default(Geometry),
                                                                          FrameworkPropertyMetadataOptions.AffectsRender));

            StretchProperty =
                DependencyProperty.Register(nameof(Stretch),
                                            typeof(Stretch),
                                            typeof(PathIcon),
                                            new FrameworkPropertyMetadata(Stretch.None,
                                                                          FrameworkPropertyMetadataOptions.AffectsRender));

            IsStrokedProperty =
                DependencyProperty.Register(nameof(IsStroked),
                                            typeof(bool),
                                            typeof(PathIcon),
                                            new FrameworkPropertyMetadata(false));

            DefaultStyleKeyProperty.OverrideMetadata(typeof(PathIcon), new FrameworkPropertyMetadata(typeof(PathIcon)));
        }
        #endregion
        #region Dependency Properties
        public static readonly DependencyProperty DataProperty;

        /// <summary>
        /// Geometry to show; this property and Stretch are marked AffectsRender, so changing either
        /// invalidates the control's rendering.
        /// </summary>
        public System.Windows.Media.Geometry Data
        {
            get => (System.Windows.Media.Geometry)GetValue(DataProperty);
            set => SetValue(DataProperty, value);
        }

        public static readonly DependencyProperty StretchProperty;

        public Stretch Stretch
        {
            get => (Stretch)GetValue(StretchProperty);
            set => SetValue(StretchProperty, value);
        }


        public static readonly DependencyProperty IsStrokedProperty;

        public bool IsStroked
        {
            get => (bool)GetValue(IsStrokedProperty);
            set => SetValue(IsStrokedProperty, value);
        }
        #endregion
    }
}
