/*
 * Shows the state of a running script in a templated toolbar control, and animates a highlight
 * sweep while the script runs. Setting IsRunning, or clearing IsPause, first clears
 * ScriptException, whose change callback keeps IsError equal to whether an exception is set, and
 * then starts a repeating animation on a shared TranslateTransform. Setting IsRunning to false or
 * IsPause to true stops that animation. The transform is attached to the PART_OpacityMaskRect
 * template part in OnApplyTemplate, so the sweep can only run after the template has been applied.
 * A left click anywhere on the control runs CurrentStepTitleClickCommand.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using Microsoft.Xaml.Behaviors;
using UI.Behaviors;
#nullable enable


namespace UI.Controls;


/// <summary>
/// Names the rectangle that OnApplyTemplate looks up; if a template lacks it the control still
/// renders, but StartOpacityMaskAnimation returns early and nothing sweeps.
/// </summary>
[TemplatePart(Name = OpacityMaskRectPartName, Type = typeof(Rectangle))]
public sealed class ScriptToolbarExecutionPanel : Control
{
    private const string OpacityMaskRectPartName = "PART_OpacityMaskRect";
    

    public static readonly DependencyProperty IsRunningProperty = DependencyProperty.Register(
        nameof(IsRunning),
        typeof(bool),
        typeof(ScriptToolbarExecutionPanel),
        new FrameworkPropertyMetadata(false, HandleIsRunningPropertyChanged));

    public static readonly DependencyProperty IsPauseProperty = DependencyProperty.Register(
        nameof(IsPause),
        typeof(bool),
        typeof(ScriptToolbarExecutionPanel),
        new FrameworkPropertyMetadata(false, HandleIsPausePropertyChanged));

    /// <summary>
    /// Has no change callback of its own; HandleScriptExceptionPropertyChanged writes it on every
    /// ScriptException change, so a value set directly is replaced at the next exception change.
    /// </summary>
    public static readonly DependencyProperty IsErrorProperty = DependencyProperty.Register(
        nameof(IsError),
        typeof(bool),
        typeof(ScriptToolbarExecutionPanel),
        new FrameworkPropertyMetadata(false));

    public static readonly DependencyProperty CurrentScriptProperty = DependencyProperty.Register(
        nameof(CurrentScript),
        typeof(string),
        typeof(ScriptToolbarExecutionPanel),
        new FrameworkPropertyMetadata(null));

    public static readonly DependencyProperty CurrentStepCounterProperty = DependencyProperty.Register(
        nameof(CurrentStepCounter),
        typeof(string),
        typeof(ScriptToolbarExecutionPanel),
        new FrameworkPropertyMetadata(null));

    public static readonly DependencyProperty TotalStepsCountProperty = DependencyProperty.Register(
        nameof(TotalStepsCount),
        typeof(string),
        typeof(ScriptToolbarExecutionPanel),
        new FrameworkPropertyMetadata(null));

    /// <summary>
    /// Its callback sets IsError, so setting this to null, as both start paths do, also clears the
    /// error state.
    /// </summary>
    public static readonly DependencyProperty ScriptExceptionProperty = DependencyProperty.Register(
        nameof(ScriptException),
        typeof(Exception),
        typeof(ScriptToolbarExecutionPanel),
        new FrameworkPropertyMetadata(null, HandleScriptExceptionPropertyChanged));

    public static readonly DependencyProperty CurrentStepImageProperty = DependencyProperty.Register(
        nameof(CurrentStepImage),
        typeof(ImageSource),
        typeof(ScriptToolbarExecutionPanel),
        new FrameworkPropertyMetadata(null));

    public static readonly DependencyProperty CurrentStepTitleProperty = DependencyProperty.Register(
        nameof(CurrentStepTitle),
        typeof(string),
        typeof(ScriptToolbarExecutionPanel),
        new FrameworkPropertyMetadata(null));

    public static readonly DependencyProperty CurrentStepTitleClickCommandProperty = DependencyProperty.Register(
        nameof(CurrentStepTitleClickCommand),
        typeof(ICommand),
        typeof(ScriptToolbarExecutionPanel),
        new FrameworkPropertyMetadata(null));

    /// <summary>
    /// Created in the constructor and shared: OnApplyTemplate installs it as the rectangle's
    /// RenderTransform and the animation drives its X, so it must exist before any template is
    /// applied.
    /// </summary>
    private readonly TranslateTransform _opacityMaskTargetTransform;
    /// <summary>
    /// Three-frame loop whose values are left unset here and filled in from the current sizes by
    /// StartOpacityMaskAnimation.
    /// </summary>
    private readonly DoubleAnimationUsingKeyFrames _opacityMaskAnimation;
    private Panel? _currentStepTitlePanel;
    private Rectangle? _opacityMaskRect;


    public ScriptToolbarExecutionPanel()
    {
        _opacityMaskTargetTransform = new TranslateTransform();
        // Frames at 0 ms and 300 ms get the same value, so the rectangle rests off the left for
        // 300 ms, then eases in and out to the right edge by 2000 ms and the loop repeats.
        // Example: a 40-wide rectangle on a 200-wide panel holds at X = -40, then travels to 200
        // over 1700 ms.
        _opacityMaskAnimation = new DoubleAnimationUsingKeyFrames
        {
            RepeatBehavior = RepeatBehavior.Forever,
            KeyFrames = new DoubleKeyFrameCollection
            {
                new SplineDoubleKeyFrame
                {
                    KeyTime = KeyTime.FromTimeSpan(TimeSpan.Zero),
                    KeySpline = new KeySpline(0.0, 0.0, 1.0, 1.0)
                },
                new SplineDoubleKeyFrame
                {
                    KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(300)),
                    KeySpline = new KeySpline(0.0, 0.0, 1.0, 1.0)
                },
                new SplineDoubleKeyFrame
                {
                    KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(2000)),
                    KeySpline = new KeySpline(0.42, 0.0, 0.58, 1.0)
                }
            }
        };

        // Reposition moves take ScriptToolbar's shared duration, the same value the separators
        // use.
        RepositionBehavior = new RepositionBehavior
        {
            MinXOffset = double.NegativeInfinity,
            AnimationKeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(ScriptToolbar.AnimationDurationMillis))
        };
        Interaction.GetBehaviors(this).Add(RepositionBehavior);
    }


    public bool IsRunning
    {
        get => (bool)GetValue(IsRunningProperty);
        set => SetValue(IsRunningProperty, value);
    }

    public bool IsPause
    {
        get => (bool)GetValue(IsPauseProperty);
        set => SetValue(IsPauseProperty, value);
    }

    public bool IsError
    {
        get => (bool)GetValue(IsErrorProperty);
        set => SetValue(IsErrorProperty, value);
    }

    public string? CurrentScript
    {
        get => (string)GetValue(CurrentScriptProperty);
        set => SetValue(CurrentScriptProperty, value);
    }

    public string? CurrentStepCounter
    {
        get => (string)GetValue(CurrentStepCounterProperty);
        set => SetValue(CurrentStepCounterProperty, value);
    }

    public string? TotalStepsCount
    {
        get => (string)GetValue(TotalStepsCountProperty);
        set => SetValue(TotalStepsCountProperty, value);
    }

    public Exception? ScriptException
    {
        get => (Exception)GetValue(ScriptExceptionProperty);
        set => SetValue(ScriptExceptionProperty, value);
    }

    public ImageSource? CurrentStepImage
    {
        get => (ImageSource)GetValue(CurrentStepImageProperty);
        set => SetValue(CurrentStepImageProperty, value);
    }

    public string? CurrentStepTitle
    {
        get => (string)GetValue(CurrentStepTitleProperty);
        set => SetValue(CurrentStepTitleProperty, value);
    }

    public ICommand? CurrentStepTitleClickCommand
    {
        get => (ICommand)GetValue(CurrentStepTitleClickCommandProperty);
        set => SetValue(CurrentStepTitleClickCommandProperty, value);
    }

    public RepositionBehavior RepositionBehavior { get; private set; }


    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();

        // GetTemplateChild returns null when the part is missing; casting null gives null, and the
        // null checks below then skip all sweep work.
        _opacityMaskRect = (Rectangle)GetTemplateChild(OpacityMaskRectPartName);
        MouseLeftButtonDown += HandleMouseLeftButtonDown;

        if (_opacityMaskRect is not null)
        {
            _opacityMaskRect.RenderTransform = _opacityMaskTargetTransform;
            // Places the rectangle one width to the left. This is also the base value X falls back
            // to when StopOpacityMaskAnimation removes the animation.
            _opacityMaskTargetTransform.X = -_opacityMaskRect.Width;
        }
    }

    private void HandleMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        var command = CurrentStepTitleClickCommand;
        // The command gets no parameter, and a click while CanExecute is false does nothing.
        if (command is not  null && command.CanExecute(null))
        {
            command.Execute(null);
        }
    }

    private static void HandleIsRunningPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var self = (ScriptToolbarExecutionPanel)d;

        if ((bool)e.NewValue)
        {
            // Clearing the exception before starting also clears IsError through its callback, so
            // a new run drops any earlier error state.
            self.ScriptException = null;
            self.StartOpacityMaskAnimation();
        }
        else
        {
            self.StopOpacityMaskAnimation();
        }
    }

    private static void HandleIsPausePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var self = (ScriptToolbarExecutionPanel)d;

        if ((bool)e.NewValue)
        {
            self.StopOpacityMaskAnimation();
        }
        else
        {
            // Resuming repeats the start steps: clear the error, then restart the sweep from the
            // left.
            self.ScriptException = null;
            self.StartOpacityMaskAnimation();
        }
    }

    private static void HandleScriptExceptionPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (e.NewValue is not null)
        {
            ((ScriptToolbarExecutionPanel)d).IsError = true;
        }
        else
        {
            ((ScriptToolbarExecutionPanel)d).IsError = false;
        }
    }


    private void StartOpacityMaskAnimation()
    {
        // Without the rectangle there is no width to size the frames from, so nothing starts.
        if (_opacityMaskRect is null)
        {
            return;
        }

        // Values are recomputed on every start, so the sweep covers the control's and rectangle's
        // current widths rather than those at construction.
        _opacityMaskAnimation.KeyFrames[0].Value = -_opacityMaskRect.Width;
        _opacityMaskAnimation.KeyFrames[1].Value = -_opacityMaskRect.Width;
        _opacityMaskAnimation.KeyFrames[2].Value = ActualWidth;

        // A new BeginAnimation call replaces any sweep already running on X instead of stacking a
        // second one.
        _opacityMaskTargetTransform.BeginAnimation(TranslateTransform.XProperty, _opacityMaskAnimation);
    }

    private void StopOpacityMaskAnimation()
    {
        // Passing null removes the animation, so X returns to its base value of minus the
        // rectangle width and the rectangle sits back off the left.
        _opacityMaskTargetTransform.BeginAnimation(TranslateTransform.XProperty, null);
    }
}
