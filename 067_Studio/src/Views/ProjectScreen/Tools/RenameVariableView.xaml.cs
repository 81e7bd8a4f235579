/*
 * Code-behind for a rename control that edits a new entity name, shows the reference count, warns
 * when the name is not unique, and closes its host window once replacement runs. All bindings are
 * made in WhenActivated and are disposed together when the control deactivates.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using DynamicData.Binding;
using ReactiveUI;
using Studio.LocalizationUI;
using Studio.ViewModels.ProjectScreen.Tools;
using UI;

namespace Studio.Views.ProjectScreen.Tools
{
    /// <summary>
    /// Interaction logic for RenameVariableView.xaml
    /// </summary>
    public partial class RenameVariableView : ReactiveUserControl<RenameVariableViewModel>
    {
        public RenameVariableView()
        {
            InitializeComponent();

            NewVariableNameTextBox.Focus();

            this.WhenActivated(d =>
            {
                // Each result of Replace sets the host window's DialogResult to true, so the
                // dialog closes only after the command has finished executing.
                this.WhenAnyObservable(v => v.ViewModel!.Replace)
                    .Subscribe(_ => this.GetWindow().DialogResult = true)
                    .DisposeWith(d);
                
                this.Bind(ViewModel, vm => vm.NewEntityName, v => v.NewVariableNameTextBox.Text)
                    .DisposeWith(d);
                
                // Pressing Enter in the text box runs Replace through InvokeCommand, which skips
                // the call while the command cannot execute, just as the bound button is disabled
                // then.
                NewVariableNameTextBox.Events().KeyDown
                    .Where(x => x.Key == System.Windows.Input.Key.Enter )
                    .Select(_ => Unit.Default)
                    .InvokeCommand(this, v => v.ViewModel!.Replace)
                    .DisposeWith(d);

                // The count is inserted into a localized format string, so the label text follows
                // the current UI language.
                this.OneWayBind(ViewModel, vm => vm.ReferenceCount, 
                        v => v.ReferenceCountTextBlock.Text, 
                        count => string.Format(UIElements.RenameVariableView_References_Format, count))
                    .DisposeWith(d);

                this.BindCommand(ViewModel, vm => vm.Replace, v => v.ReplaceButton)
                    .DisposeWith(d);
                
                this.OneWayBind(ViewModel, vm => vm.NameOfEntityToRename,
                        v => v.VariableToRenameTextBlock.Text)
                    .DisposeWith(d);

                // The not-unique warning is visible only while Unique is false and is collapsed
                // otherwise.
                this.OneWayBind(ViewModel, vm => vm.Unique,
                    v => v.notUnique_TextBlock.Visibility,
                    unique => unique ? Visibility.Collapsed : Visibility.Visible)
                    .DisposeWith(d);
            });
        }
    }
}
