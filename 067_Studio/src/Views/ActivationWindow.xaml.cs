/*
 * Connects the activation window to its view model. When the window is activated, it binds the UID
 * text, four commands and a file-picker interaction, and it closes the window through
 * DialogResult. Every binding is tied to the activation scope, so it is disposed when the window
 * deactivates.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;
using Microsoft.Win32;
using ReactiveUI;
using Studio.LocalizationUI;
using Studio.ViewModels;
using Studio.Views;

namespace Studio.Views;

/// <summary>
///     Interaction logic for ActivationWindow.xaml
/// </summary>
public partial class ActivationWindow : ReactiveWindow<ActivationViewModel>
{
    public ActivationWindow()
    {
        InitializeComponent();

        // Bindings made here live only while the window is active, because each one is registered
        // with d by DisposeWith.
        this.WhenActivated(
            d =>
            {
                this.OneWayBind(ViewModel, vm => vm.UID, v => v.UIDTexBox.Text)
                    .DisposeWith(d);

                this.BindCommand(
                        ViewModel,
                        vm => vm.ActivateCommand,
                        v => v.ActivationButton)
                    .DisposeWith(d);

                this.BindCommand(
                        ViewModel,
                        vm => vm.CopyUidCommand,
                        v => v.CopyButton)
                    .DisposeWith(d);

                this.BindCommand(
                        ViewModel,
                        vm => vm.ChooseFileCommand,
                        v => v.ChoseFileButton)
                    .DisposeWith(d);

                this.BindInteraction(ViewModel, vm => vm.ShowFileDialogInteraction, ShowFileDialogInteraction)
                    .DisposeWith(d);

                // A Demo click sets DialogResult to false and an Activation click sets it to true.
                // Setting DialogResult closes a window opened with ShowDialog. The Activation
                // button also fires ActivateCommand.
                Observable.Merge(
                        DemoButton.Events().Click
                            .Select(_ => false),
                        ActivationButton.Events().Click
                            .Select(_ => true))
                    .BindTo(this, v => v.DialogResult)
                    .DisposeWith(d);

                this.BindCommand(
                        ViewModel,
                        vm => vm.OpenKnowledgeBaseCommand,
                        v => v.HyperLinq)
                    .DisposeWith(d);
            });
    }

    /// <summary>
    /// Handles the view model's file-dialog request by returning an observable that runs the dialog
    /// on the UI thread and completes once the output is set.
    /// </summary>
    private IObservable<Unit> ShowFileDialogInteraction(
        IInteractionContext<Unit, string> interaction)
    {
        var dialog = new OpenFileDialog { Filter = UIElements.ActivationWindow_Dialog_Filter };
        return Observable.Start(
            () =>
            {
                // The dialog's result is ignored, so a cancelled dialog still supplies whatever
                // FileName holds.
                _ = dialog.ShowDialog();
                Opacity = 1;
                interaction.SetOutput(dialog.FileName);
            },
            RxApp.MainThreadScheduler);
    }
}
