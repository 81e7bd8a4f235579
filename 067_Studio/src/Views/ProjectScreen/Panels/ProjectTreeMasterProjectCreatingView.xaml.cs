/*
 * Wires the master-project creation panel's buttons to its view model commands and answers the
 * view model's request to open the master project setup dialog. The bindings exist only while the
 * view is active. When the interaction fires, the handler builds one of two setup windows, chosen
 * by a feature flag, and shows it modally over the blurred main window. It then returns whether
 * the dialog was confirmed.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using VALVINOR.Extensions;
using CodeContractor.FeatureManagement;
using EVVIVIO.FeatureFlags;
using ReactiveUI;
using Studio.ViewModels.Master;
using Studio.ViewModels.ProjectScreen.Panels;
using static UI.Extensions;

namespace Studio.Views.ProjectScreen.Panels;

public partial class ProjectTreeMasterProjectCreatingView : ReactiveUserControl<ProjectTreeMasterProjectCreatingViewModel>
{
    public ProjectTreeMasterProjectCreatingView()
    {
        this.InitializeComponent();
        
        // Each binding is added to the activation disposable, so it is torn down when the view
        // deactivates and rebuilt on the next activation.
        this.WhenActivated((d) =>
        {
            this.BindCommand(this.ViewModel, 
                    (vm) => vm.CreateProjectCommand,
                    vw => vw.CreateProjectButton)
                .DisposeWith(d);
            this.BindCommand(this.ViewModel, 
                    (vm) => vm.SelectProjectCommand, 
                    vw => vw.SelectProjectButton)
                .DisposeWith(d);
            // The view model raises this interaction with a setup view model as input and waits
            // for a bool telling whether setup completed.
            this.BindInteraction(
                    this.ViewModel, 
                    vm => vm.ShowMasterProjectSetupWindowInteraction, 
                    ShowMasterProjectSetupWindowHandler)
                .DisposeWith(d);
        });
    }

    private IObservable<Unit> ShowMasterProjectSetupWindowHandler(
        IInteractionContext<MasterProjectSetupViewModel, bool> interaction)
    {
        // Runs on the main-thread scheduler because WPF windows must be created and shown on the
        // UI thread.
        return Observable.Start(() =>
        {
            var parent = this.GetWindow<MainWindow>();
            
            ReactiveWindow<MasterProjectSetupViewModel>? setupView = null;
            // The flag only selects which window class is built; both get the same view model and
            // owner.
            if (RpaFeatureManager.Default.IsEnabled(Features.MasterProjectUiImnplementation))
            {
                setupView = new Master.MasterProjectSetupViewNew
                {
                    ViewModel = interaction.Input,
                    Owner = parent
                };
            }
            else
            {
                setupView = new Master.MasterProjectSetupView
                {
                    ViewModel = interaction.Input,
                    Owner = parent
                };
            }

            // The using block keeps the blur for exactly as long as the modal dialog is open.
            using (parent.BlurContent())
            {
                // ShowDialog returns a nullable bool, so a null or false result both become false.
                interaction.SetOutput(setupView.ShowDialog() == true);
            }
          
        }, RxApp.MainThreadScheduler);
    }
}
