/*
 * Code-behind for a ReactiveUI view that shows the target project's name, ID, version and creation
 * time, and collects a new version, description and "actual" flag for an upload. On activation it
 * loads project info, two-way binds the form fields, shows a validation icon with a localized
 * tooltip, and wires the upload, rebind and unbind commands. Button clicks switch between the
 * upload button and the settings border. Upload execution and a success interaction move the
 * border's content between the form, a busy panel and a complete panel. Another interaction opens
 * a modal setup window.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Disposables;
using System.Reactive.Threading.Tasks;
using System.Windows;
using System.Windows.Controls.Primitives;
using VALVINOR.Master.Projects;
using CodeContractor.FeatureManagement;
using EVVIVIO.FeatureFlags;
using ReactiveUI;
using UI;
using Studio.ViewModels;
using Studio.ViewModels.ProjectScreen;
using Studio.ViewModels.Master;
using Studio.ViewModels.ProjectScreen.Panels;
using Studio.Views.Master;

namespace Studio.Views.ProjectScreen.Panels;

[Feature(Features.LOCAL_REPO, true)]
public partial class ProjectTreeUploadContentViewNew
{
    public ProjectTreeUploadContentViewNew()
    {
        InitializeComponent();

        // Every subscription below is added to the CompositeDisposable, so all of them are
        // released when the view deactivates.
        this.WhenActivated(ActivateView);
    }

    private void ActivateView(CompositeDisposable d)
    {
        // WhenAnyValue emits the current ViewModel and every later assignment, so GetProjectInfo
        // runs again whenever a new view model is set.
        this.WhenAnyValue(x => x.ViewModel).Select(_ => Unit.Default).InvokeCommand(this, x => x.ViewModel.GetProjectInfo).DisposeWith(d);
        // Swaps the form for the busy panel while UploadProject runs, but only inside the open
        // settings border. Example: with the form visible and busy collapsed, execution start
        // shows busy and hides the form. The restore branch requires busy visible and form
        // collapsed, so if the success handler has already collapsed busy, the complete panel
        // stays shown.
        this.WhenAnyObservable(v => v.ViewModel.UploadProject.IsExecuting)
            .Select(isUpload => isUpload)
            .Subscribe(isUpload =>
            {
                if (isUpload)    
                {
                    if (this.NewProjectSettingsBorder.Visibility == Visibility.Visible
                          && this.BusyStackPanel.Visibility == Visibility.Collapsed
                          && this.NewProjectSettingsGrid.Visibility == Visibility.Visible)
                    {
                        this.BusyStackPanel.Visibility = Visibility.Visible;
                        this.NewProjectSettingsGrid.Visibility = Visibility.Collapsed;
                    }
                }
                else
                {
                    if (this.NewProjectSettingsBorder.Visibility == Visibility.Visible 
                        && this.BusyStackPanel.Visibility == Visibility.Visible
                        && this.NewProjectSettingsGrid.Visibility == Visibility.Collapsed)
                    {
                        this.BusyStackPanel.Visibility = Visibility.Collapsed;
                        this.NewProjectSettingsGrid.Visibility = Visibility.Visible;
                    }
                }
            })
            .DisposeWith(d);

        // Lets the view model show the complete state through
        // ProjectUploadedToMasterSuccessfullyHandler.
        this.BindInteraction(ViewModel, vm => vm.ProjectUploadedToMasterSuccessfullyInteraction, ProjectUploadedToMasterSuccessfullyHandler)
            .DisposeWith(d);

        #region Navigation fields
        // Example: name "Alpha" and ID 42 give "Alpha (ID: 42)".
        this.WhenAnyValue(x => x.ViewModel.TargetProjectName, x => x.ViewModel.TargetProjectId,
                          (name, id) => $"{name} (ID: {id})")
            .BindTo(this, v => v.MasterProjectSummaryTextBlock.Text)
            .DisposeWith(d);

        // The creation time is converted to local time, and it is omitted when it has no value.
        this.WhenAnyValue(x => x.ViewModel.TargetProjectVersion, x => x.ViewModel.TargetProjectCreatedOn,
                          (version, created) => created.HasValue ? $"{version} ({created.Value.ToLocalTime()})" : $"{version}")
            .BindTo(this, v => v.MasterProjectVersionSummaryTextBlock.Text)
            .DisposeWith(d);


        // Two-way bindings, so edits in the text boxes and checkbox flow back into the view model
        // properties used for the upload.
        this.Bind(ViewModel, vm => vm.NewProjectVersionText, v => v.NewProjectVersionTextBox.Text)
            .DisposeWith(d);

        this.Bind(ViewModel, vm => vm.NewProjectDescriptionText, v => v.NewProjectDescriptionTextBox.Text)
            .DisposeWith(d);

        this.Bind(ViewModel, vm => vm.NewProjectIsActual, v => v.ActualVersion.IsChecked)
            .DisposeWith(d);

        // Validation

        this.OneWayBind(ViewModel, vm => vm.InvalidUploadReason, v => v.ErrorIconCanvas.Visibility, reason => reason is null ? Visibility.Collapsed : Visibility.Visible)
            .DisposeWith(d);
        // Reasons without a localized string, including null, give a null tooltip. The icon beside
        // it is visible only when a reason is set.
        this.OneWayBind(ViewModel, vm => vm.InvalidUploadReason, v => v.ErrorIconCanvas.ToolTip,
                        reason => reason switch
                        {
                            InvalidUploadReason.LowProjectVersionThanMinimum => Studio.LocalizationUI.UIElements.Controls_MasterUpload_LowProjectVersionThanMinimum,
                            InvalidUploadReason.LowProjectVersionThanCurrent => Studio.LocalizationUI.UIElements.Controls_MasterUpload_LowProjectVersionThanCurrent,
                            InvalidUploadReason.InvalidVersionFormat => Studio.LocalizationUI.UIElements.Controls_MasterUpload_InvalidVersionFormat,
                            _ => null
                        })
            .DisposeWith(d);
        #endregion

        #region Control actions fields
        this.BindCommand(ViewModel, vm => vm.UploadProject, v => v.UploadButton)
            .DisposeWith(d);

        this.BindCommand(ViewModel, vm => vm.RebindProjecCommand, v => v.RebindMenuItem)
            .DisposeWith(d);

        this.BindCommand(ViewModel, vm => vm.UnbindProjecCommand, v => v.UnbindMenuItem)
            .DisposeWith(d);

        // This only ever sets IsOpen to true. Closing is left to the context menu.
        this.DotsButton.Events().Click
            .Select(_ => true)
            .BindTo(this, x => x.DotsButton.ContextMenu.IsOpen)
            .DisposeWith(d);

        // Hides the upload button and reveals the settings border. Marking the event handled stops
        // it from routing further up.
        this.UploadToMasterButton.Events().Click
            .Select(args => args)
            .Subscribe(args =>
            {
                this.UploadToMasterButton.Visibility = Visibility.Collapsed;
                this.NewProjectSettingsBorder.Visibility = Visibility.Visible;

                args.Handled = true;
            })
            .DisposeWith(d);
        // Reverses the upload button click and restores the plain upload button.
        this.CancelButton.Events().Click
            .Select(args => args)
            .Subscribe(args =>
            {
                this.UploadToMasterButton.Visibility = Visibility.Visible;
                this.NewProjectSettingsBorder.Visibility = Visibility.Collapsed;

                args.Handled = true;
            })
            .DisposeWith(d);
        #endregion

        this.BindInteraction(ViewModel, vm => vm.ShowMasterProjectSetupWindowInteraction, ShowMasterProjectSetupWindowHandler)
            .DisposeWith(d);

    }

    /// <summary>
    /// Shows the complete panel only when the settings border is open. Setting the output marks the
    /// interaction as handled for the view model awaiting it.
    /// </summary>
    private IObservable<Unit> ProjectUploadedToMasterSuccessfullyHandler(IInteractionContext<Unit, Unit> context)
    {
        if (this.NewProjectSettingsBorder.Visibility == Visibility.Visible)
        {
            this.BusyStackPanel.Visibility = Visibility.Collapsed;
            this.NewProjectSettingsGrid.Visibility = Visibility.Collapsed;
            this.CompleteStackPanel.Visibility = Visibility.Visible;
        }

        context.SetOutput(Unit.Default);
        return Observable.Return(Unit.Default);
    }

    /// <summary>
    /// Runs on the main thread scheduler because creating and showing WPF windows must happen on
    /// the UI thread.
    /// </summary>
    private IObservable<Unit> ShowMasterProjectSetupWindowHandler(IInteractionContext<MasterProjectSetupViewModel, bool> interaction) =>
        Observable.Start(() =>
        {
            var mw = this.GetWindow<MainWindow>();
            ReactiveWindow<MasterProjectSetupViewModel>? window = null;
            // The LOCAL_REPO feature flag picks which setup window type is shown for the same view
            // model.
            if (RpaFeatureManager.Default.IsEnabled(Features.LOCAL_REPO))
            {
                window = new MasterProjectSetupViewNew
                {
                    ViewModel = interaction.Input,
                    Owner = mw
                };
            }
            else
            {
                window = new MasterProjectSetupView
                {
                    ViewModel = interaction.Input,
                    Owner = mw
                };
            }

            bool isAuthSuccess;
            // The main window's content stays blurred while the modal dialog blocks. Disposing the
            // returned object when the dialog closes ends the blur. A null dialog result counts as
            // false.
            using (mw.BlurContent())
                isAuthSuccess = window.ShowDialog() ?? false;

            // The dialog outcome becomes the interaction's result. For example, closing with
            // DialogResult true returns true to the view model.
            interaction.SetOutput(isAuthSuccess);
        }, RxApp.MainThreadScheduler);

}
