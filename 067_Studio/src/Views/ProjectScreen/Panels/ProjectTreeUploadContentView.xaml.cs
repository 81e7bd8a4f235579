/*
 * Wires a WPF upload form to its ReactiveUI view model each time the view is activated. The
 * GetProjectInfo and UploadProject commands are its two busy states. Their IsExecuting streams
 * decide whether the busy panel or the form grid shows, which status text appears and which cancel
 * command the Cancel button runs. The version, description and actual-version fields bind two
 * ways, so edits flow back to the view model. A validation reason from the view model comes back
 * as an error icon with a localized tooltip.
 */
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Input;
using CodeContractor.FeatureManagement;
using EVVIVIO.FeatureFlags;
using ReactiveUI;
using Studio.ViewModels.ProjectScreen.Panels;

namespace Studio.Views.ProjectScreen.Panels
{
    /// <summary>
    /// ProjectTreeUploadContentView.xaml 的交互逻辑
    /// </summary>
    [Feature(Features.RobotPlan, false)]
    public partial class ProjectTreeUploadContentView
    {
        /// <summary>
        /// The constructor only loads the XAML and registers the activation block, so no binding is
        /// live until the view is activated.
        /// </summary>
        public ProjectTreeUploadContentView()
        {
            InitializeComponent();

            // Each subscription is added to the activation's disposable, so all of them end when
            // the view deactivates and are created afresh on the next activation.
            this.WhenActivated(
                disposable =>
                {
                    // As in ProjectTreeUploadContentViewNew: the project info is fetched on activation and each time the view model changes.
                    this.WhenAnyValue(x => x.ViewModel).Select(_ => Unit.Default).InvokeCommand(ViewModel.GetProjectInfo).DisposeWith(disposable);
                    // This form has no completion panel: the upload only needs the output, then the info is fetched again.
                    this.BindInteraction(ViewModel, vm => vm.ProjectUploadedToMasterSuccessfullyInteraction, context =>
                    {
                        // Setting the output lets the view model's handle call complete; if no
                        // handler sets it, ReactiveUI treats the interaction as unhandled.
                        context.SetOutput(Unit.Default);
                        return Observable.Return(Unit.Default);
                    }).DisposeWith(disposable);

                    // The combined flag is true while either command runs and is converted to
                    // Visible or Collapsed for the busy panel.
                    this.WhenAnyObservable(v => v.ViewModel.GetProjectInfo.IsExecuting,
                            v => v.ViewModel.UploadProject.IsExecuting, (getInfo, upload) => getInfo || upload)
                        .BindTo(this, v => v.busyStatusStackPanel.Visibility)
                        .DisposeWith(disposable);
                    // Fetching takes precedence over uploading: if both run at once, the loading
                    // label shows, and when neither runs the text is empty.
                    this.WhenAnyObservable(v => v.ViewModel.GetProjectInfo.IsExecuting,
                            v => v.ViewModel.UploadProject.IsExecuting,
                            (getInfo, upload) =>
                                getInfo
                                    ? Studio.LocalizationUI.UIElements.Controls_MasterUpload_LoadingLabel
                                    : upload
                                        ? Studio.LocalizationUI.UIElements.Controls_MasterUpload_UploadingStatusLabel
                                        : string.Empty)
                        .BindTo(this, v => v.busyStatusTextBlock.Text)
                        .DisposeWith(disposable);

                    // This follows the busy panel rather than the commands, so the grid shows
                    // exactly when the panel does not; for example, a Collapsed panel gives true
                    // and a visible grid.
                    this.WhenAnyValue(v => v.busyStatusStackPanel.Visibility, visibility => visibility != Visibility.Visible)
                        .BindTo(this, v => v.MasterUploadGrid.Visibility)
                        .DisposeWith(disposable);

                    this.OneWayBind(ViewModel, vm => vm.TargetProjectId, v => v.MasterProjectIdTextBlock.Text)
                        .DisposeWith(disposable);
                    this.OneWayBind(ViewModel, vm => vm.TargetProjectName, v => v.MasterProjectNameTextBlock.Text)
                        .DisposeWith(disposable);
                    // A null version yields null text through the conditional access instead of
                    // throwing.
                    this.OneWayBind(ViewModel, vm => vm.TargetProjectVersion, v => v.MasterProjectVersionTextBlock.Text,
                            version => version?.ToString())
                        .DisposeWith(disposable);
                    // These three bindings run both ways, so whatever the user types or checks is
                    // written back to the view model.
                    this.Bind(ViewModel, vm => vm.NewProjectVersionText, v => v.NewProjectVersionTextBox.Text).DisposeWith(disposable);
                    this.Bind(ViewModel, vm => vm.NewProjectDescriptionText, v => v.NewProjectDescriptionTextBox.Text).DisposeWith(disposable);
                    this.Bind(ViewModel, vm => vm.NewProjectIsActual, v => v.ActualVersion.IsChecked).DisposeWith(disposable);
                    // Any non-null reason shows the icon, and null collapses it.
                    this.OneWayBind(ViewModel, vm => vm.InvalidUploadReason, v => v.ErrorIconCanvas.Visibility,
                        reason => reason is not null ? Visibility.Visible : Visibility.Collapsed).DisposeWith(disposable);
                    // Reasons not listed in the switch give a null tooltip even though the icon is
                    // still shown.
                    this.OneWayBind(ViewModel, vm => vm.InvalidUploadReason, v => v.ErrorIconCanvas.ToolTip,
                            reason => reason switch
                            {
                                InvalidUploadReason.LowProjectVersionThanMinimum => Studio.LocalizationUI.UIElements
                                    .Controls_MasterUpload_LowProjectVersionThanMinimum,
                                InvalidUploadReason.LowProjectVersionThanCurrent => Studio.LocalizationUI.UIElements
                                    .Controls_MasterUpload_LowProjectVersionThanCurrent,
                                InvalidUploadReason.InvalidVersionFormat => Studio.LocalizationUI.UIElements
                                    .Controls_MasterUpload_InvalidVersionFormat,
                                _ => null
                            })
                        .DisposeWith(disposable);

                    // The button takes the command's CanExecute, so its enabled state follows the
                    // view model.
                    this.BindCommand(ViewModel, vm => vm.UploadProject, v => v.UploadProjectButton).DisposeWith(disposable);

                    // This uses the same precedence as the status text: fetching is cancelled
                    // first, then uploading, and the button has no command while idle.
                    this.WhenAnyObservable(v => v.ViewModel.GetProjectInfo.IsExecuting, v => v.ViewModel.UploadProject.IsExecuting,
                            (getInfo, upload) =>
                                getInfo
                                    ? ViewModel.CancelGetInfo
                                    : upload
                                        ? ViewModel.CancelUpload
                                        : default(ICommand))
                        .BindTo(this, v => v.CancelButton.Command)
                        .DisposeWith(disposable);

                    // GoBack is not gated by either busy state here, so its availability rests
                    // only on the command itself.
                    this.BindCommand(ViewModel, vm => vm.GoBack, v => v.BackButton).DisposeWith(disposable);
                });
        }
    }
}
