/*
 * Slides its content border horizontally over a dimming root. Setting IsShowed to true animates
 * the border's translation to 0 and fades the root background to 0.5 opacity; false animates the
 * border out by the content's own width and fades to 0. A click on the root outside the content
 * sets IsShowed to false. While hidden, each content resize snaps the offset to the new width
 * without animation. Root hit testing turns on when showing and goes back in line with IsShowed
 * only after the hide fade ends.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace UI.Controls;

[TemplatePart(Name = RootPartName, Type = typeof(Border))]
[TemplatePart(Name = ContentBorderPartName, Type = typeof(Border))]
[TemplatePart(Name = ContentPartName, Type = typeof(ContentPresenter))]
public sealed class SlidingPanel : ContentControl
{
    public static readonly DependencyProperty ContentProperty =
        DependencyProperty.Register("Content", typeof(object), typeof(SlidingPanel)
            , new UIPropertyMetadata(null));

    public static readonly DependencyProperty IsShowedProperty
        = DependencyProperty.Register("IsShowed", typeof(bool), typeof(SlidingPanel),
            new UIPropertyMetadata(false, IsShowed_PropertyChanged));

    // ReSharper disable once ConvertToAutoPropertyWhenPossible
    public object Content
    {
        get => GetValue(ContentProperty);
        set => SetValue(ContentProperty, value);
    }

    public bool IsShowed
    {
        get => (bool)GetValue(IsShowedProperty);
        set => SetValue(IsShowedProperty, value);
    }

    private Border? _root;
    private Border? _contentBorder;
    private ContentPresenter? _content;

    /// <summary>
    /// Target of the running X animation, written into the base value when that animation
    /// completes.
    /// </summary>
    private double _targetX;
    private double _targetY;
    private TranslateTransform? _targetTransform;

    private readonly DoubleAnimationUsingKeyFrames _xAnimation;
    private readonly DoubleAnimationUsingKeyFrames _yAnimation;
    private readonly DoubleAnimation _opacityAnimation;

    private const string RootPartName = "PART_Root";
    private const string ContentBorderPartName = "PART_ContentBorder";
    private const string ContentPartName = "PART_Content";

    static SlidingPanel()
    {
        DefaultStyleKeyProperty.OverrideMetadata(
            typeof(SlidingPanel), new FrameworkPropertyMetadata(typeof(SlidingPanel)));
    }

    public SlidingPanel()
    {
        // Both axis animations share this one key frame object, so setting its Value for one axis
        // changes the other too. With a single 750 ms frame, each run starts from the current
        // offset.
        var splineDoubleKeyFrame = new SplineDoubleKeyFrame
        {
            KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(750)),
            KeySpline = new KeySpline(0.25, 1, 0.05, 1)
        };

        _xAnimation = new DoubleAnimationUsingKeyFrames();
        _xAnimation.KeyFrames.Add(splineDoubleKeyFrame);
        _xAnimation.Completed += XAnimation_Completed;

        _yAnimation = new DoubleAnimationUsingKeyFrames();
        _yAnimation.KeyFrames.Add(splineDoubleKeyFrame);
        _yAnimation.Completed += YAnimation_Completed;

        // No From value, so each fade starts at the current opacity; Show or Hide sets To before
        // each run.
        _opacityAnimation = new DoubleAnimation
        {
            Duration = new TimeSpan(0, 0, 0, 0, 200),
            DecelerationRatio = 0.6
        };
    }

    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();

        _root = GetTemplateChild(RootPartName) as Border;
        _contentBorder = GetTemplateChild(ContentBorderPartName) as Border;
        _content = GetTemplateChild(ContentPartName) as ContentPresenter;

        // Starts at offset 0; the first content size change while hidden pushes the border out by
        // its width.
        SetTargetTransform(0, 0);

        _root!.MouseDown += Root_MouseDown;

        _content!.SizeChanged += Content_SizeChanged;
    }

    private void Root_MouseDown(object sender, MouseButtonEventArgs e)
    {
        // Only clicks on the root itself count; a click inside the content has a different
        // original source and keeps the panel open.
        if (e.OriginalSource == sender)
        {
            IsShowed = false;
        }
    }

    private void Content_SizeChanged(object sender, SizeChangedEventArgs e)
    {
        if (_content == null)
        {
            return;
        }

        // Only a hidden panel follows its content width; a shown panel stays at 0.
        if (!IsShowed)
        {
            SetContentBorderX(_content.ActualWidth);
        }
    }

    private static void IsShowed_PropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        // Any new value other than true hides the panel.
        if (e.NewValue is bool boolValue && boolValue)
        {
            ((SlidingPanel)d).Show();
        }
        else
        {
            ((SlidingPanel)d).Hide();
        }
    }

    private void Show()
    {
        if (_root == null)
        {
            return;
        }

        _opacityAnimation.To = 0.5;

        // Hit testing turns on before the fade, so the overlay catches clicks at once.
        _root.IsHitTestVisible = true;

        BeginAnimationContentBorderX(0);

        _root?.Background.BeginAnimation(Brush.OpacityProperty, _opacityAnimation);
    }

    private void Hide()
    {
        if (_content == null)
        {
            return;
        }

        _opacityAnimation.To = 0;
        // The handler unsubscribes itself when this fade ends.
        _opacityAnimation.Completed += OpacityAnimation_Completed;

        BeginAnimationContentBorderX(_content.ActualWidth);

        _root?.Background.BeginAnimation(Brush.OpacityProperty, _opacityAnimation);
    }

    private void OpacityAnimation_Completed(object? sender, EventArgs e)
    {
        if (_root == null)
        {
            return;
        }

        _opacityAnimation.Completed -= OpacityAnimation_Completed;

        // Reads the current IsShowed, so a show that began during the fade keeps hit testing on.
        _root.IsHitTestVisible = IsShowed;
    }

    private void SetContentBorderX(double x)
    {
        if (_targetTransform == null)
        {
            return;
        }

        if (_targetTransform.X != x)
        {
            // The animation is removed first, because an animated value would override the
            // assigned one.
            _targetTransform.BeginAnimation(TranslateTransform.XProperty, null);
            _targetTransform.X = x;
        }
    }

    // ReSharper disable once UnusedMember.Local
    private void SetContentBorderY(double y)
    {
        if (_targetTransform == null)
        {
            return;
        }

        if (_targetTransform.Y != y)
        {
            _targetTransform.BeginAnimation(TranslateTransform.YProperty, null);
            _targetTransform.Y = y;
        }
    }

    private void BeginAnimationContentBorderX(double x)
    {
        if (_targetTransform == null)
        {
            return;
        }

        _targetX = x;

        // When the border is already at the target no animation starts, so no Completed event
        // follows.
        if (_targetTransform.X != _targetX)
        {
            _xAnimation.KeyFrames[0].Value = _targetX;
            _targetTransform.BeginAnimation(TranslateTransform.XProperty, _xAnimation);
        }
    }

    private void XAnimation_Completed(object? sender, EventArgs e)
    {
        if (_targetTransform == null)
        {
            return;
        }

        // Copies the end value into the base value, so later removal of the animation leaves the
        // border in place.
        _targetTransform.X = _targetX;
    }

    // ReSharper disable once UnusedMember.Local
    private void BeginAnimationContentBorderY(double y)
    {
        if (_targetTransform == null)
        {
            return;
        }

        _targetY = y;

        if (_targetTransform.Y != _targetY)
        {
            _yAnimation.KeyFrames[0].Value = _targetY;
            _targetTransform.BeginAnimation(TranslateTransform.YProperty, _yAnimation);
        }
    }

    private void YAnimation_Completed(object? sender, EventArgs e)
    {
        if (_targetTransform == null)
        {
            return;
        }

        _targetTransform.Y = _targetY;
    }

    private void SetTargetTransform(double offsetX, double offsetY)
    {
        if (_contentBorder == null)
        {
            return;
        }

        // Each template application replaces any earlier transform with a fresh one.
        _targetTransform = new TranslateTransform(offsetX, offsetY);
        _contentBorder.RenderTransform = _targetTransform;
    }
}
