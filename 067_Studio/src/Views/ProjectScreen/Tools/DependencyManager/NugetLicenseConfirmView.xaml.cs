/*
 * Shows the license entries supplied by its view model in a list, routes the accept and decline
 * buttons to view model commands, and closes itself when the view model raises its close
 * interaction. License hyperlinks open externally, but only for absolute web addresses.
 */
using ReactiveUI;
using Studio.ViewModels.ProjectScreen.Tools.DependencyManager;
using System.Diagnostics;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive;
using System.Windows.Navigation;
using System.Windows;
using System;
using Studio.LocalizationUI;

namespace Studio.Views.ProjectScreen.Tools.DependencyManager;

public partial class NugetLicenseConfirmView
{
    public NugetLicenseConfirmView()
    {
        InitializeComponent();

        // The bindings exist only while the view is activated, and disposing them with d detaches
        // them on deactivation.
        this.WhenActivated(d =>
        {
            this.OneWayBind(ViewModel, vm => vm.LicenseConfirmModels, v => v.lbLicenses.ItemsSource).DisposeWith(d);
            this.BindCommand(ViewModel, vm => vm.AcceptCommand, v => v.btnAccept).DisposeWith(d);
            this.BindCommand(ViewModel, vm => vm.DeclineCommand, v => v.btnDecline).DisposeWith(d);

            this.BindInteraction(ViewModel, vm => vm.CloseWindowInteraction, CloseWindowHandler).DisposeWith(d);
        });

        Title = UIElements.NugetConfirmLicenseWindow_Title;
    }

    private IObservable<Unit> CloseWindowHandler(IInteractionContext<Unit, Unit> context)
    {
        // Close runs on the main thread scheduler, and the output is set only after closing, so
        // the view model's interaction handler completes once the window is gone.
        return Observable.Start(() =>
        {
            Close();
            context.SetOutput(Unit.Default);
        }, RxApp.MainThreadScheduler);
    }

#pragma warning disable IDE0060
    private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e) 
#pragma warning restore IDE0060
    {
        // Null, relative and non-http(s) URIs are ignored, so the shell is only ever handed web
        // addresses.
        if (e.Uri == null || !e.Uri.IsAbsoluteUri
            || (e.Uri.Scheme != Uri.UriSchemeHttp && e.Uri.Scheme != Uri.UriSchemeHttps))
        {
            return;
        }

        // UseShellExecute lets the operating system open the URL with its default handler instead
        // of treating it as an executable path.
        var processStartInfo = new ProcessStartInfo
        {
            FileName = e.Uri.ToString(),
            UseShellExecute = true
        };
        Process.Start(processStartInfo);
    }
}
