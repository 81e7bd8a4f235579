/*
 * Settings window. While active, it two-way binds three checkboxes to view model flags and wires
 * three buttons to commands. It also answers two view model interactions: one closes the window,
 * and one asks the user for a save path. All bindings are disposed on deactivation.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using ReactiveUI;
using Agent.UI.ViewModels;
using Microsoft.Win32;

namespace Agent.UI.Views
{
    public partial class SettingsView : ReactiveWindow<SettingsViewModel>
    {
        public SettingsView()
        {
            InitializeComponent();

            this.WhenActivated(d =>
            {
                this.Bind(ViewModel, vm => vm.StopRobotOnRDPException, v => v.StopRobotRDPCheckBox.IsChecked)
                    .DisposeWith(d);

                this.Bind(ViewModel, vm => vm.LegacySessionAuth, v => v.LegacySessionAuthCheckBox.IsChecked)
                    .DisposeWith(d);

                this.Bind(ViewModel, vm => vm.ShowWindowByStart, v => v.showWindowByStart.IsChecked)
                    .DisposeWith(d);

                this.BindCommand(ViewModel, vm => vm.UnloadLogsCommand, v => v.unloadingLogsButton)
                    .DisposeWith(d);
                
                this.BindCommand(ViewModel, vm => vm.ApplyChanges, v => v.applyButton)
                    .DisposeWith(d);

                this.BindCommand(ViewModel, vm => vm.CancelChanges, v => v.cancelButton)
                    .DisposeWith(d);

                this.BindInteraction(ViewModel, vm => vm.CloseWindow, CloseWindowInteraction)
                    .DisposeWith(d);

                this.BindInteraction(ViewModel, vm => vm.ShowSaveFileDialogInteraction, ShowSaveFileDialog)
                    .DisposeWith(d);
            });
        }

        /// <summary>
        /// Sets the output before closing, so whoever awaits the interaction gets its result before
        /// the window goes away. Both steps run on the UI thread.
        /// </summary>
        private IObservable<Unit> CloseWindowInteraction(IInteractionContext<Unit, Unit> interaction)
        {
            return Observable.Start(() =>
                {
                    interaction.SetOutput(Unit.Default);

                    Close();
                },
                RxApp.MainThreadScheduler);
        }

        /// <summary>
        /// Splits the suggested path into folder, file name and extension for the dialog. For
        /// example, C:\logs\agent.zip gives folder C:\logs, name agent.zip and filter
        /// *.zip|*.zip|*.*|*.*, which offers that extension or all files.
        /// </summary>
        private IObservable<Unit> ShowSaveFileDialog(IInteractionContext<string, string> interaction)
        {
            var initialPath = interaction.Input;      
            var directory = System.IO.Path.GetDirectoryName(initialPath);
            var name = System.IO.Path.GetFileName(initialPath);
            var extension = System.IO.Path.GetExtension(initialPath);
            
            var saveFileDialog = new SaveFileDialog
            {
                InitialDirectory = directory,
                Filter = $"*{extension}|*{extension}|*.*|*.*",
                FileName = name,
            };

            // ShowDialog blocks until the dialog closes and returns a nullable bool. Cancelling
            // gives an empty string, so the view model must treat empty as no choice.
            if (saveFileDialog.ShowDialog() == true)
                interaction.SetOutput(saveFileDialog.FileName);
            else
                interaction.SetOutput(string.Empty);

            // The output is already set synchronously above, so a single Unit completes the
            // handler.
            return Observable.Return(Unit.Default);
        }
    }
}
