/*
 * Code-behind for the feature-enabled project-creation form. It binds the name and description,
 * runs Create from the confirm button, and sets the hosting window's DialogResult to true once
 * Create produces a result. BusyStackPanel is visible only while Create executes. Cancel closes
 * the window directly, without a view-model command.
 */
using System.Reactive.Disposables;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Studio.ViewModels.Master.Projects.Setup;
using UI;
using FeatureAttribute = EVVIVIO.FeatureFlags.FeatureAttribute;
using Features = CodeContractor.FeatureManagement.Features;

namespace Studio.Views.Master.Projects.Setup;

using System.Reactive.Linq;
using ReactiveUI;
using System.Windows;

[FeatureAttribute(Features.FeatureManagement, isEnabled: true)]
public partial class MasterProjectCreatingViewNew
{
    public MasterProjectCreatingViewNew()
    {
        InitializeComponent();
        this.WhenActivated(d =>
        {
            this.Bind(ViewModel, vm => vm.Name, v => v.Name.Text).DisposeWith(d);
            this.Bind(ViewModel, vm => vm.Description, v => v.Description.Text).DisposeWith(d);
            this.BindCommand(ViewModel, vm => vm.Create, v => v.ConfirmButton).DisposeWith(d);
            this.WhenAnyObservable(v => v.ViewModel.Create).Subscribe(_ => this.GetWindow().DialogResult = true).DisposeWith(d);
            // Hidden rather than Collapsed keeps the panel's layout space reserved when idle.
            this.WhenAnyObservable(v => v.ViewModel.Create.IsExecuting)
                .Select(isExecuting => isExecuting ? Visibility.Visible : Visibility.Hidden)
                .BindTo(this, v => v.BusyStackPanel.Visibility).DisposeWith(d);
            CancelButton.Events().Click.Subscribe(args =>
            {
                this.GetWindow().Close();
                // Marking the click handled stops it from bubbling to ancestor elements.
                args.Handled = true;
            }).DisposeWith(d);
        });
    }
}
