/*
 * Code-behind for a rename dialog window that shows the current file name, lets the user type a
 * new name, and closes with a positive result once the rename command runs. All bindings are
 * created inside WhenActivated, so they are disposed together when the window deactivates. The
 * heading and label text switch between script and file wording based on the view model's IsScript
 * flag.
 */
using System;
using System.IO;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows;
using System.Windows.Controls;
using ReactiveUI;
using Studio.LocalizationUI;
using Studio.ViewModels.ProjectScreen.Tools;
using UI;

namespace Studio.Views.ProjectScreen.Tools
{
    /// <summary>
    /// Interaction logic for RenameFileView.xaml
    /// </summary>
    public partial class RenameFileView : ReactiveWindow<RenameFileViewModel>
    {
        public RenameFileView()
        {
            InitializeComponent();

            // Focus is requested in the constructor, before activation, so the text box already
            // has keyboard focus when the dialog opens.
            NewVariableNameTextBox.Focus();
            
            this.WhenActivated(d =>
            {
                this.OneWayBind(ViewModel, 
                    vm => vm.IsScript, 
                    v => v.RenameFileTextBlock.Text, 
                    isScript => isScript ? UIElements.RenameScriptView_RenameScript 
                        : UIElements.RenameFileView_RenameFile).DisposeWith(d);

                this.OneWayBind(ViewModel,
                    vm => vm.IsScript,
                    v => v.RenameFileNewFileNameTextBlock.Text,
                    isScript => isScript ? UIElements.RenameScriptView_NewScriptName
                        : UIElements.RenameFileView_NewFileName).DisposeWith(d);
                
                // Each value the Rename command produces sets DialogResult to true, which closes a
                // window opened with ShowDialog and reports success to its caller.
                this.WhenAnyObservable(ViewModel => ViewModel.ViewModel.Rename)
                    .Subscribe(_ => this.GetWindow().DialogResult = true)
                    .DisposeWith(d);

                this.Bind(ViewModel, vm => vm.NewFileName, v => v.NewVariableNameTextBox.Text)
                    .DisposeWith(d);

                // ReSharper disable once RedundantArgumentDefaultValue
               this.BindCommand(ViewModel, vm => vm.Rename, v => v.RenameScriptButton, null)
                    .DisposeWith(d);

                this.OneWayBind(ViewModel, vm => vm.FileToRename,
                        v => v.VariableToRenameTextBlock.Text)
                    .DisposeWith(d);
                
                // This runs after the two-way binding has copied NewFileName into the text box, so
                // only the name without its extension is selected: for "report.txt" the length is
                // 6, so characters 0 to 5 are selected and ".txt" is left as is.
                NewVariableNameTextBox.Select(0, Path.GetFileNameWithoutExtension(NewVariableNameTextBox.Text).Length);
                
            });
        }
    }
}
