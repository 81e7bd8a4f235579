/*
 * Wires a view model's ShowParameterWindow interaction to open the parameters dialog over the main
 * window. The handler resolves the main window and parameters view models from the Splat locator
 * and finds the contact whose GUID is the interaction input. It refreshes parameters for that
 * contact, then shows the dialog modally while a blackout overlay dims the owner window.
 */
using System.Reactive;
using Avalonia.Controls;
using Avalonia.Media;
using Material.Extensions;
using ReactiveUI;
using Runner.Core.ViewModels;
using Runner.Core.ViewModels.Parameters;
using Runner.Views;
using Runner.Views.Parameters;
using Splat;

namespace Runner.Extensions;

public static class InteractionExtensions
{
    private const double ParameterWindowHeightMultiply = 0.9;
    private const int ZIndexBlackout = 1;
    private const int ZIndexTransparent = 0;
        
    public static IDisposable BindOpenPropertyWindowInteraction<TViewModel, TView>(
        this TView view, TViewModel viewModel)
        where TViewModel : ViewModelBase
        where TView : Control, IViewFor
    {
        return view.BindInteraction(viewModel, vm => vm.ShowParameterWindow, async context =>
        {
            var mainWindowViewModel = Locator.Current.GetService<MainWindowViewModel>();
            var parameterDataContext = Locator.Current.GetService<ParametersViewModel>();

            if (parameterDataContext is not null)
            {
                // A missing main window view model or an unmatched GUID leaves contact null, so
                // parameters are not refreshed, but the dialog still opens.
                var contact = mainWindowViewModel?.Contacts.FirstOrDefault(x => x.ContactGuid == context.Input)
                    ?.Contact;

              
                if (contact is not null)
                {
                    await parameterDataContext.UpdateParametersAsync(contact, false);
                }

                var parameterWindow = new ParametersWindow
                {
                    WindowStartupLocation = WindowStartupLocation.CenterOwner,
                    ViewModel = parameterDataContext
                };

                // Without a MainWindow ancestor the dialog is never shown, yet the interaction
                // still completes below.
                var parentWindow = view.GetParentWindow() as MainWindow;

                if (parentWindow is not null)
                {
                    parameterWindow.Height = (int)(parentWindow.Height * ParameterWindowHeightMultiply);
                    // The overlay is raised before the await and lowered after it, because
                    // ShowDialog finishes only when the dialog closes.
                    parentWindow.blackOut.Background =
                        new SolidColorBrush(
                            ColorGetter.GetColor(ColorConstants.Blackout, ColorType.Background));
                    parentWindow.blackOut.ZIndex = ZIndexBlackout;
                    await parameterWindow.ShowDialog(parentWindow);
                    parentWindow.blackOut.Background =
                        new SolidColorBrush(ColorGetter.GetColor(ColorConstants.Transparent,
                            ColorType.Background));
                    parentWindow.blackOut.ZIndex = ZIndexTransparent;
                }
            }

            // Output is set on every path, including when no ParametersViewModel is registered, so
            // the caller awaiting the interaction can continue.
            context.SetOutput(Unit.Default);
        });
    }
}
