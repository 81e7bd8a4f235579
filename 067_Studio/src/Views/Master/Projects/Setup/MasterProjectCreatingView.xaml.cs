/*
 * Code-behind for the project-creation form, whose feature attribute marks it disabled. It two-way
 * binds the name and description text, runs Create from the confirm button and GoBack from the
 * back button, and shows a busy indicator while Create executes. When Create emits a result, the
 * hosting window's DialogResult becomes true.
 */
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Studio.ViewModels.Master.Projects.Setup;
using UI;
using FeatureAttribute = EVVIVIO.FeatureFlags.FeatureAttribute;
using Features = CodeContractor.FeatureManagement.Features;

namespace Studio.Views.Master.Projects.Setup;

using LocalizationUI;
using ReactiveUI;
using System.Windows;
using System.Windows.Controls;

[FeatureAttribute(Features.FeatureManagement, isEnabled: false)]
public partial class MasterProjectCreatingView
{
    public MasterProjectCreatingView()
    {
        InitializeComponent();
        // This runs once in the constructor, outside activation.
        busyIndicator.busyIndicatorTextBlock.Text = UIElements.WelcomeScreen_Status_Loading;
        this.WhenActivated(d =>
        {
            this.Bind(ViewModel, vm => vm.Name, v => v.Name.Text).DisposeWith(d);
            this.Bind(ViewModel, vm => vm.Description, v => v.Description.Text).DisposeWith(d);
            this.BindCommand(ViewModel, vm => vm.Create, v => v.ConfirmButton).DisposeWith(d);
            // Setting DialogResult closes a window that was opened with ShowDialog.
            this.WhenAnyObservable(v => v.ViewModel.Create).Subscribe(_ => this.GetWindow().DialogResult = true).DisposeWith(d);
            this.BindCommand(ViewModel, vm => vm.GoBack, v => v.BackButton).DisposeWith(d);
            // Hidden rather than Collapsed keeps the indicator's layout space reserved.
            this.WhenAnyObservable(v => v.ViewModel.Create.IsExecuting)
                .Select(x => x ? Visibility.Visible : Visibility.Hidden).BindTo(this, v => v.busyIndicator.Visibility).DisposeWith(d);
        });
    }
}
