/*
 * Wires the clone-repository form to its view model. The repository URL and export directory text
 * boxes are two-way bound, the cancel button is shown only while cloning, a label shows progress
 * text, and three buttons run commands.
 */
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using ReactiveUI;
using Studio.Project.Helpers;
using Studio.ViewModels.Creation;

namespace Studio.Views.Creation;

/// <summary>
///     Interaction logic for CloneRepositoryView.xaml
/// </summary>
[SingleInstanceView]
public partial class CloneRepositoryView : ReactiveUserControl<CloneRepositoryViewModel>
{
    public CloneRepositoryView()
    {
        InitializeComponent();
        // HandleActivation runs on each activation, and every binding is added to the supplied
        // CompositeDisposable so all of them are released when the view deactivates.
        this.WhenActivated(HandleActivation);

        void HandleActivation(System.Reactive.Disposables.CompositeDisposable d)
        {
            this.Bind(ViewModel!, vm => vm.RepositoryUrl, v => v.repositoryLocationTextBox.Text)
                .DisposeWith(d);
            
            this.Bind(ViewModel!, vm => vm.ExportDirectory, v => v.exportDirectoryPathTextBox.Text)
                .DisposeWith(d);
            
            // IsCloning true maps to Visible and false to Collapsed, so the idle cancel button
            // takes no layout space.
            this.OneWayBind(ViewModel!, vm => vm.IsCloning, v => v.cancelButton.Visibility,
                    isCloning => isCloning ? Visibility.Visible : Visibility.Collapsed)
                .DisposeWith(d);
            
            // ObserveOnDispatcher moves each TextProgress change onto the dispatcher before it is
            // written, so a value raised off the UI thread still reaches the TextBlock on its own
            // thread.
            this.WhenAnyValue(v => v.ViewModel!.TextProgress)
                .ObserveOnDispatcher()
                .BindTo(this, v => v.progressTextBlock.Text)
                .DisposeWith(d);
            
            this.BindCommand(ViewModel, vm => vm.CreateCommand, v => v.cloneButton)
                .DisposeWith(d);
            
            this.BindCommand(ViewModel, vm => vm.CancelCloneRepositoryCommand, v => v.cancelButton)
                .DisposeWith(d);
            
            // The folder picker's command comes from HostViewModel rather than from this view
            // model.
            this.BindCommand(ViewModel, vm => vm.HostViewModel.SelectDirectoryCommand, v => v.selectDirectoryButton)
                .DisposeWith(d);
        }
    }
}
