/*
 * Provides a toolbar separator control that carries a RepositionBehavior set up like the execution
 * panel's, using ScriptToolbar's shared animation duration, plus a MinXOffset property and an
 * internal collapsed-state flag.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Microsoft.Xaml.Behaviors;
using UI.Behaviors;
#nullable enable


namespace UI.Controls;


public sealed class ScriptToolbarSeparator : Control
{
    /// <summary>
    /// Defaults to negative infinity; the constructor sets the behavior's own MinXOffset to the
    /// same value rather than binding it to this property.
    /// </summary>
    public static readonly DependencyProperty MinXOffsetProperty = DependencyProperty.Register(
        nameof(MinXOffset),
        typeof(double),
        typeof(ScriptToolbarSeparator),
        new FrameworkPropertyMetadata(double.NegativeInfinity));


    public ScriptToolbarSeparator()
    {
        RepositionBehavior = new RepositionBehavior
        {
            MinXOffset = double.NegativeInfinity,
            AnimationKeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(ScriptToolbar.AnimationDurationMillis))
        };
        Interaction.GetBehaviors(this).Add(RepositionBehavior);
    }


    public double MinXOffset
    {
        get => (double)GetValue(MinXOffsetProperty);
        set => SetValue(MinXOffsetProperty, value);
    }

    /// <summary>
    /// A plain flag with no logic in this class.
    /// </summary>
    internal bool IsVisibleInCollapsedState { get; set; }

    public RepositionBehavior RepositionBehavior { get; private set; }
}
