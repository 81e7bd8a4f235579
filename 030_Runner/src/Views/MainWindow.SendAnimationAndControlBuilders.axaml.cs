/*
 * Runs a timed send-button animation by switching style classes on three figures of the sender
 * button presenter, and builds controls in code for templates, icons and contact lists. The
 * animation method handles a ReactiveUI interaction. It works through class changes separated by
 * awaited delays, then cancels the sender-animation token source, and sets the interaction output
 * in a finally block. Every builder is static and returns a new control on each call, so no
 * instance is shared between its users.
 */
using Avalonia;
using Avalonia.Animation;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.ReactiveUI;
using ObsaNex.Images.Desktop;
using Runner.Core.ViewModels;
using Runner.Core.ViewModels.Statuses;
using System;
using Avalonia.Controls.Shapes;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Reactive;
using ReactiveUI;
using Runner.Core.Statuses;
using Runner.Core.Contacts;
using Runner.Views.Contacts.Connections;
using Runner.Views.Contacts.Custom;
using Runner.Views.Contacts.Impacts;
using Runner.Views.Contacts.Runner;
using Runner.Views.Contacts.Tasks;
using Runner.Views.Contacts.Helper;

namespace Runner.Views;

/// <summary>
/// Class MainWindow.
/// Implements the <see cref="Avalonia.ReactiveUI.ReactiveWindow{Runner.Core.ViewModels.MainWindowViewModel}" />
/// </summary>
/// <seealso cref="Avalonia.ReactiveUI.ReactiveWindow{Runner.Core.ViewModels.MainWindowViewModel}" />
public partial class MainWindow : ReactiveWindow<MainWindowViewModel>
{
    /// <summary>
    /// The awaited delays add up to 750 ms plus ContactSwitchDelay (250 + 50 + 50 + 300 + 50 + 50).
    /// A caller awaiting the interaction waits through that whole span before the output is set.
    /// </summary>
    async Task DoSendButtonAnimateAsync(IInteractionContext<Unit, Unit> interaction)
    {
        try
        {
            // Clearing first removes classes left from an earlier run, so each figure starts from
            // the same state before the base class is added.
            senderButtonPresenter.sendButtonfigure1.Classes.Clear();
            senderButtonPresenter.sendButtonfigure2.Classes.Clear();
            senderButtonPresenter.sendButtonfigure3.Classes.Clear();
            senderButtonPresenter.sendButtonfigure1.Classes.Add(_animationSendButtonClass);
            senderButtonPresenter.sendButtonfigure2.Classes.Add(_animationSendButtonClass);
            senderButtonPresenter.sendButtonfigure3.Classes.Add(_animationSendButtonClass);

            // Gives the base class 250 ms to take effect before the stage-one class is added on
            // top.
            await Task.Delay(250);

            // F1 -> F3 -> F2 - wave
            senderButtonPresenter.sendButtonfigure1.Classes.Add(_animationSendButtonClassStage1);
            // The 50 ms gaps stagger stage one across the figures in the order 1, 3, 2.
            await Task.Delay(50);
            senderButtonPresenter.sendButtonfigure3.Classes.Add(_animationSendButtonClassStage1);
            await Task.Delay(50);
            senderButtonPresenter.sendButtonfigure2.Classes.Add(_animationSendButtonClassStage1);
            // Holds 300 ms after the last figure enters stage one, before the base class is
            // removed.
            await Task.Delay(300);

            // close arrows
            senderButtonPresenter.sendButtonfigure1.Classes.Remove(_animationSendButtonClass);
            senderButtonPresenter.sendButtonfigure2.Classes.Remove(_animationSendButtonClass);
            senderButtonPresenter.sendButtonfigure3.Classes.Remove(_animationSendButtonClass);
            // After ContactSwitchDelay, the figures are cleared one at a time, 50 ms apart, in the
            // order 1, 2, 3. Clearing also drops the stage-one class.
            await Task.Delay(ContactSwitchDelay);
            senderButtonPresenter.sendButtonfigure1.Classes.Clear();
            await Task.Delay(50);
            senderButtonPresenter.sendButtonfigure2.Classes.Clear();
            await Task.Delay(50);
            senderButtonPresenter.sendButtonfigure3.Classes.Clear();

            // cancel token for the sender animation
            _cancelTokenSenderAnimation?.Cancel();

        }
        catch
        {

        }
        finally
        {
            // The catch is empty, so this runs even when a step throws, and the interaction still
            // gets its output.
            interaction.SetOutput(Unit.Default);
        }
    }

    // rounded frame around templated content
    private static Control BuildRoundedContentTemplate()
    {
        // The values are set at template priority, which keeps them separate from local values set
        // on the border.
        var border = new Border();
        border.SetValue(Border.BorderThicknessProperty, new Thickness(0), BindingPriority.Template);
        border.SetValue(Border.CornerRadiusProperty, new CornerRadius(7), BindingPriority.Template);
        // Together with the 7 px corner radius, clipping keeps the content inside the rounded
        // corners.
        border.SetValue(Visual.ClipToBoundsProperty, true, BindingPriority.Template);
        border.SetValue(Decorator.PaddingProperty, new Thickness(3), BindingPriority.Template);

        var presenter = new ContentPresenter();
        // The presenter's margin follows the templated control's Padding. That margin adds to the
        // border's own fixed 3 px padding.
        AvaloniaObjectExtensions.Bind(presenter, Layoutable.MarginProperty, new TemplateBinding(TemplatedControl.PaddingProperty));
        AvaloniaObjectExtensions.Bind(presenter, ContentPresenter.ContentProperty, new TemplateBinding(ContentControl.ContentProperty));
        AvaloniaObjectExtensions.Bind(presenter, ContentPresenter.ContentTemplateProperty, new TemplateBinding(ContentControl.ContentTemplateProperty));
        border.Child = presenter;

        return border;
    }

    /// <summary>
    /// Returns a 12 by 12 canvas holding one white-filled path. The canvas needs an explicit size
    /// because a Canvas does not size itself to its children.
    /// </summary>
    private static Control BuildCloseIcon()
    {
        var canvas = new Canvas { Width = 12, Height = 12 };
        canvas.Children.Add(new Avalonia.Controls.Shapes.Path
        {
            Data = Geometry.Parse("M0.853553 0.147728C0.658291 -0.0475338 0.341709 -0.0475338 0.146447 0.147728C-0.0488155 0.34299 -0.0488155 0.659573 0.146447 0.854835L5.29289 6.00128L0.146447 11.1477C-0.0488155 11.343 -0.0488155 11.6596 0.146447 11.8548C0.341709 12.0501 0.658291 12.0501 0.853553 11.8548L6 6.70839L11.1464 11.8548C11.3417 12.0501 11.6583 12.0501 11.8536 11.8548C12.0488 11.6596 12.0488 11.343 11.8536 11.1477L6.70711 6.00128L11.8536 0.854835C12.0488 0.659573 12.0488 0.34299 11.8536 0.147728C11.6583 -0.0475338 11.3417 -0.0475338 11.1464 0.147728L6 5.29417L0.853553 0.147728Z"),
            Fill = new ImmutableSolidColorBrush(Colors.White)
        });
        return canvas;
    }

    /// <summary>
    /// Uses the same pattern as the close icon, on a 14 by 10 canvas.
    /// </summary>
    private static Control BuildMenuIcon()
    {
        var canvas = new Canvas { Width = 14, Height = 10 };
        canvas.Children.Add(new Avalonia.Controls.Shapes.Path
        {
            Data = Geometry.Parse("M0.5 0C0.223858 0 0 0.223858 0 0.5C0 0.776142 0.223857 1 0.5 1H13.5C13.7761 1 14 0.776142 14 0.5C14 0.223858 13.7761 0 13.5 0H0.5ZM0.5 3C0.223858 3 0 3.22386 0 3.5C0 3.77614 0.223857 4 0.5 4H13.5C13.7761 4 14 3.77614 14 3.5C14 3.22386 13.7761 3 13.5 3H0.5ZM0 6.5C0 6.22386 0.223858 6 0.5 6H13.5C13.7761 6 14 6.22386 14 6.5C14 6.77614 13.7761 7 13.5 7H0.5C0.223857 7 0 6.77614 0 6.5ZM0.5 9C0.223858 9 0 9.22386 0 9.5C0 9.77614 0.223857 10 0.5 10H13.5C13.7761 10 14 9.77614 14 9.5C14 9.22386 13.7761 9 13.5 9H0.5Z"),
            Fill = new ImmutableSolidColorBrush(Colors.White)
        });
        return canvas;
    }

    // items panel used by the contact lists
    private static Control BuildStackItemsPanel() => new StackPanel();

    /// <summary>
    /// Each contact-view builder creates a new view on every call, so a template that invokes it
    /// gets a separate control each time.
    /// </summary>
    private static Control BuildLocalTaskContactView() => new LocalTaskContactView();

    private static Control BuildMasterTaskContactView() => new MasterTaskContactView();

    private static Control BuildRunnerContactView() => new RunnerContactView();

    private static Control BuildMasterConnectionContactView() => new MasterConnectionContactView();

    private static Control BuildMasterTaskImpactContactView() => new MasterTaskImpactContactView();

    private static Control BuildCustomContactView() => new CustomContactView();
}
