/*
 * Shows a dialog where the user edits the view model's Name in a text box and confirms with the
 * apply button. The dialog closes with a true result once the Apply command has run.
 */
using ReactiveUI;
using Studio.ViewModels.Master;

using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Disposables;

namespace Studio.Views.Master;
/// <summary>
/// Interaction logic for MasterConnectNameView.xaml
/// </summary>
public partial class MasterConnectNameView : ReactiveWindow<MasterConnectNameViewModel>
{
    public MasterConnectNameView()
    {
        InitializeComponent();

        this.WhenActivated(d =>
        {
            this.Bind(ViewModel,
               vm => vm.Name,
               v => v.nameTextbox.Text)
            .DisposeWith(d);

            this.BindCommand(ViewModel,
                vm => vm.Apply,
                v => v.apply)
            .DisposeWith(d);

            this.WhenAnyObservable(v => v.ViewModel.Apply)
            .Subscribe(_ => 
            { 
                // Apply emits only after it finishes executing, so the view model has handled the
                // name before the dialog closes. For a window opened with ShowDialog, setting
                // DialogResult closes it.
                DialogResult = true; 
            })
            .DisposeWith(d);
        });
    }
}
