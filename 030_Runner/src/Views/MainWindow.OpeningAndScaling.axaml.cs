/*
 * Sets up the main window when it opens and keeps its layout sized to a user scale factor. On
 * single-view platforms it first switches to a full-screen layout. On each activation it loads
 * project settings, sizes the window and reacts to the commands panel opening or closing. It also
 * registers four handlers on the view model's Interaction; each shows a modal edit dialog over a
 * dimming overlay for one kind of contact and returns the edited or the original contact. Wheel,
 * key and command methods change _projectSettings.Scale and call AdjustWindowScale, which resizes
 * the named controls from ScaleValue and then asks the view model to rescale.
 */
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Avalonia.ReactiveUI;
using Microsoft.Extensions.DependencyInjection;
using ReactiveUI;
using Runner.Core.Contacts.Connections;
using Runner.Core.Contacts.Impacts;
using Runner.Core.Contacts.Tasks;
using Runner.Core.Statuses;
using Runner.Core.Util;
using Runner.Core.ViewModels;
using Runner.Core.ViewModels.Activities;
using Runner.Core.ViewModels.Contacts.Tasks;
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;

namespace Runner.Views;

[SingleInstanceView]
public partial class MainWindow : ReactiveWindow<MainWindowViewModel>
{
    public MainWindow()
    {
        // Builds the window from its markup; the named controls used below, such as blackOut and
        // contactFilter, exist only after this runs.
        InitializeComponent();
    }

    protected override void OnOpened(EventArgs e)
    {
        Activate();

        // Without a view model nothing is bound or registered, and only the base handler runs.
        if (ViewModel is not null)
        {

            // A single-view lifetime has no desktop window frame, so the window fills the screen
            // and the bottom bar and its filler replace the top bar and its filler.
            if (Avalonia.Application.Current!.ApplicationLifetime is ISingleViewApplicationLifetime)
            {
                WindowState = WindowState.FullScreen;
                topBar.IsVisible = false;
                topBarFiller.IsVisible = false;
                botBar.IsVisible = true;
                botBarFiller.IsVisible = true;
            }

            // Runs on each activation; settings must finish initializing before any size or scale
            // is read from them.
            this.WhenActivated(async d =>
            {
                await _projectSettings.InitializeAsync();

                // committedWork is fully transparent while the stored height is zero and opaque
                // otherwise; it keeps its place in the layout either way.
                committedWork.Opacity = _projectSettings.height != 0 ? 1 : 0;
                AdjustWindowScale();

                // A windowed layout takes its size from the scaled settings; full screen matches
                // the screen's scaled working area.
                if (!this.IsFullScreenMode())
                {

                    Width = _projectSettings.ScaledWidth;
                    Height = _projectSettings.ScaledHeight;
                }
                else
                {
                   Width = Screens.ScaledWorkingArea.Width;
                    Height = Screens.ScaledWorkingArea.Height;
                }

                // Reapplies the commands panel binding on every change, and the call below applies
                // the current value once so the initial state does not wait for a change.
                _projectSettings.IsCommandsPanelOpenedChanged += x =>
                {
                    BindCommandsPanelVisibilityCommand(x, d);
                    
                };
                BindCommandsPanelVisibilityCommand(_projectSettings.IsCommandsPanelOpened, d);

            });

            if (ViewModel.Interaction is not null)
            {
                // ReactiveUI tries handlers from the last registered to the first and stops at the
                // one that sets an output. This handler is registered first, so it runs last and
                // takes whatever the three later handlers leave. For example, a
                // MasterConnectionContact is skipped by the local-task, impact and master-task
                // handlers and ends here.
                ViewModel.Interaction.RegisterHandler(async interaction =>
                {
                    // Dims the window behind the dialog by painting the overlay and raising it
                    // above the content. The overlay is reset after the dialog closes, even when
                    // the dialog throws, because the catch swallows the error.
                    blackOut.Background = new SolidColorBrush(ColorGetter.GetColor("Blackout", ColorType.Background));
                    blackOut.ZIndex = 1;

                    var vm = new EditMasterConnectionViewModel(interaction.Input, ViewModel?.Contacts.Select(x => x.DisplayName).ToList());
                    try
                    {
                        var view = new EditMasterConnectionContactView() { WindowStartupLocation = WindowStartupLocation.CenterOwner, ViewModel = vm, };
                        await view.ShowDialog(this);

                        // Yes returns the edited contact; any other result hands back the
                        // unchanged input.
                        if (view.ViewModel.DialogResult is DialogResult.Yes)
                        {
                            interaction.SetOutput(view.ViewModel.Contact as MasterConnectionContact);
                        }
                        else
                        {
                            interaction.SetOutput(interaction.Input);
                        }
                    }
                    catch
                    {

                    }
                    blackOut.Background = new SolidColorBrush(ColorGetter.GetColor("Transparent", ColorType.Background));
                    blackOut.ZIndex = 0;

                });

                // Claims only MasterTaskContact inputs. Returning without an output lets
                // ReactiveUI move on to the connection handler registered before it.
                ViewModel.Interaction.RegisterHandler(async interaction =>
                {
                    if (interaction.Input is not MasterTaskContact)
                    {
                        return;
                    }
                    blackOut.Background = new SolidColorBrush(ColorGetter.GetColor("Blackout", ColorType.Background));
                    blackOut.ZIndex = 1;
                    // Besides display names, the dialog receives the project file names of all
                    // existing master task contacts.
                    var vm = new EditMasterTaskContactViewModel(interaction.Input, ViewModel?.Contacts.Select(x => x.DisplayName).ToList(), ViewModel?.Contacts.OfType<MasterTaskContactViewModel>().Select(x => x.ProjectFilename).ToList());
                    try
                    {
                        var view = new EditMasterTaskContactView() { WindowStartupLocation = WindowStartupLocation.CenterOwner, ViewModel = vm, };
                        await view.ShowDialog(this);

                        if (view.ViewModel.DialogResult is DialogResult.Yes)
                        {
                            interaction.SetOutput(view.ViewModel.Contact as MasterTaskContact);
                        }
                        else
                        {
                            interaction.SetOutput(interaction.Input);
                        }
                    }
                    catch
                    {
                        
                    }
                    blackOut.Background = new SolidColorBrush(ColorGetter.GetColor("Transparent", ColorType.Background));
                    blackOut.ZIndex = 0;

                });

                // Tried second. It takes every input except master connection and master task
                // contacts, and leaves those to the handlers registered before it.
                // LocalTaskContact inputs are taken first by the local-task handler registered
                // after this one.
                ViewModel.Interaction.RegisterHandler(async interaction =>
                {
                    if (interaction.Input is MasterConnectionContact or MasterTaskContact)
                    {
                        return;
                    }
                    blackOut.Background = new SolidColorBrush(ColorGetter.GetColor("Blackout", ColorType.Background));
                    blackOut.ZIndex = 1;
                    var vm = new EditMasterTaskImpactContactViewModel(interaction.Input, ViewModel?.Contacts.Select(x => x.DisplayName).ToList());
                    try
                    {
                        var view = new EditMasterTaskImpactContactView() { WindowStartupLocation = WindowStartupLocation.CenterOwner, ViewModel = vm, };
                        await view.ShowDialog(this);

                        if (view.ViewModel.DialogResult is DialogResult.Yes)
                        {
                            // Unlike the other handlers, this one returns the edited contact
                            // without casting it to a specific type.
                            interaction.SetOutput(view.ViewModel.Contact);
                        }
                        else
                        {
                            interaction.SetOutput(interaction.Input);
                        }
                    }
                    catch
                    {

                    }
                    blackOut.Background = new SolidColorBrush(ColorGetter.GetColor("Transparent", ColorType.Background));
                    blackOut.ZIndex = 0;

                });

                // Registered last, so ReactiveUI tries it first; it claims only LocalTaskContact
                // inputs.
                ViewModel.Interaction.RegisterHandler(async interaction =>
                {
                    if (interaction.Input is not LocalTaskContact)
                    {
                        return;
                    }
                    blackOut.Background = new SolidColorBrush(ColorGetter.GetColor("Blackout", ColorType.Background));
                    blackOut.ZIndex = 1;

                    // Also passes the project file names of the existing local task contacts.
                    var vm = new EditLocalTaskContactViewModel(interaction.Input, ViewModel?.Contacts.Select(x => x.DisplayName).ToList(), ViewModel?.Contacts.OfType<LocalTaskContactViewModel>().Select(x => x.ProjectFileName).ToList());
                    try
                    {
                        var view = new EditLocalTaskContactView() { WindowStartupLocation = WindowStartupLocation.CenterOwner, ViewModel = vm, };
                        await view.ShowDialog(this);

                        if (view.ViewModel.DialogResult is DialogResult.Yes)
                        {
                            interaction.SetOutput(view.ViewModel.Contact as LocalTaskContact);
                        }
                        else
                        {
                            interaction.SetOutput(interaction.Input);
                        }
                    }
                    catch
                    {

                    }
                    blackOut.Background = new SolidColorBrush(ColorGetter.GetColor("Transparent", ColorType.Background));
                    blackOut.ZIndex = 0;

                });
            }
        }
        // Called after the setup above, so the base window logic runs with the handlers already
        // registered.
        base.OnOpened(e);
    }

    /// <summary>
    /// Returns a deferred delay rather than starting one; the wait begins only when the returned
    /// function is invoked.
    /// </summary>
    public static Func<Task> Delay(int delay, CancellationToken token)
    {
        return async () =>
        {
            // The token is not passed to Task.Delay, so cancellation is noticed only after the
            // full wait. With a 500 ms delay cancelled at 100 ms, the task still waits 500 ms and
            // then throws TaskCanceledException.
            await Task.Delay(delay);
            if (token.IsCancellationRequested)
            {
                throw new TaskCanceledException();
            }
        };
    }

    protected override void OnPointerWheelChanged(PointerWheelEventArgs e)
    {
        // Only Control on its own counts; Control plus Shift does not equal Control, so the scale
        // is left alone.
        if (e.KeyModifiers == KeyModifiers.Control)
        {
            // Math.Sign makes each event a fixed step whatever the size of the delta: a positive Y
            // adds 0.05, a negative Y subtracts 0.05, and zero changes nothing.
            _projectSettings.Scale += 0.05 * Math.Sign(e.Delta.Y);
            AdjustWindowScale();
        }

        base.OnPointerWheelChanged(e);
    }

    private async Task IncreaseScaleAsync()
    {
        _projectSettings.Scale += 0.05;
        AdjustWindowScale();
    }

    private async Task DecreaseScaleAsync()
    {
        // Only a scale already below 0.1 is set to 0.1; otherwise 0.05 is subtracted, so 1.0
        // becomes 0.95.
        _projectSettings.Scale = _projectSettings.Scale < 0.1 ? 0.1 : _projectSettings.Scale - 0.05;
        AdjustWindowScale();
    }

    private async Task ResetScaleAsync()
    {
        _projectSettings.Scale = 1;
        AdjustWindowScale();
    }

    private void BindCommandsPanelVisibilityCommand(bool isOpen, CompositeDisposable d)
    {

    }

    /// <summary>
    /// Multiplies fixed base sizes by ScaleValue. At 1.2, contactFilter may be up to 300 wide, the
    /// progress bar is 28.8 high and commandsPanel is at most 156 wide. It must run after every
    /// change to Scale for the controls to follow it.
    /// </summary>
    private void AdjustWindowScale()
    {
        contactFilter.MaxWidth = _projectSettings.ScaleValue * 250;

        // The filter font is 11 units while the commands panel is open and 9 while it is closed,
        // both multiplied by ScaleValue.
        if (_projectSettings.IsCommandsPanelOpened)
        {
            contactFilter.FontSize = _projectSettings.ScaleValue * 11;
        }
        else
        {
            contactFilter.FontSize = _projectSettings.ScaleValue * 9;
        }
        progressBar.Height = 24d * _projectSettings.ScaleValue;
        openSettings.MaxHeight = 24d * _projectSettings.ScaleValue;
        // The margins mirror each other: the contacts list has the narrow 2-unit edge on its right
        // and the commands panel on its left, with 5 units on every other side.
        contactsScroll.Margin = new Avalonia.Thickness(_projectSettings.ScaleValue * 5, _projectSettings.ScaleValue * 5, _projectSettings.ScaleValue * 2,
            _projectSettings.ScaleValue * 5);
        commandsPanel.Margin = new Avalonia.Thickness(_projectSettings.ScaleValue * 2, _projectSettings.ScaleValue * 5, _projectSettings.ScaleValue * 5,
            _projectSettings.ScaleValue * 5);
        commandsPanel.MaxWidth = 130d * _projectSettings.ScaleValue;
        contactFilter.Margin = new Avalonia.Thickness(_projectSettings.ScaleValue * 2);

        // Lets the view model rescale its own values after the controls have been resized.
        ViewModel?.AdjustWindowScale();
    }

    protected override void OnKeyDown(KeyEventArgs e)
    {
        // F1 opens input tracking, except while the window is maximized.
        if (WindowState != WindowState.Maximized && e.Key == Key.F1)
        {
            // Execute returns a cold observable, so the Subscribe call is what actually runs the
            // command.
            _mainWindowViewModel.ShowInputTrackingCommand.Execute().Subscribe();
        }
        
        
        base.OnKeyDown(e);
    }

    /// <summary>
    /// Only reapplies the current scale; Scale itself is not changed here.
    /// </summary>
    private async Task EnlargeWindowAsync()
    {
        AdjustWindowScale();
    }

    private async Task ReduceWindowAsync()
    {
        AdjustWindowScale();
    }

    public async ValueTask OpenEvvivioSettings()
    {
    }
   
    public async ValueTask OpenRobot()
    {
   
    }

    public async ValueTask CheckForUpdate()
    {
        
    }

    public async ValueTask PinWindow()
    {
        await Task.Delay(1);
    }

    public async ValueTask MaximizeWindow()
    {
        await Task.Delay(1);
    }

    public async ValueTask MinimizeWindow()
    {
        await Task.Delay(1);
    }
    
}
