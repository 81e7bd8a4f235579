/*
 * Code-behind for the script-creation tab. On each activation it binds the name and directory
 * fields, the add-to-project checkbox and its warning icon, the template list and the directory
 * picker to the view model, and resets the template list's scroll position. The directory
 * read-only flag and the picker command come from the host view model. Every binding is disposed
 * on deactivation.
 */
using DynamicData;
using ReactiveUI;
using Studio.Extensions;
using Studio.ViewModels.Creation;
using System.Reactive.Disposables;
using System.Windows;
using System.Windows.Controls;
using static UI.Extensions;

namespace Studio.Views.Creation
{
    public partial class NewScriptCreationTabView : ReactiveUserControl<NewScriptCreationTabViewModel>
    {
        #region Constructors

        public NewScriptCreationTabView()
        {
            InitializeComponent();

            // Bind view model to controls
            this.WhenActivated(d =>
            {
                this.Bind(ViewModel, x => x.ScriptName, x => x.fileNameTextBox.Text).DisposeWith(d);
                this.Bind(ViewModel, x => x.ScriptDirectoryPath, x => x.scriptDirectoryPathTextBox.Text).DisposeWith(d);
                this.OneWayBind(ViewModel, x => x.HostViewModel.IsDirectoryPathReadOnly, x => x.scriptDirectoryPathTextBox.IsReadOnly).DisposeWith(d);
                this.Bind(ViewModel, x => x.AddScriptToProject, x => x.addScriptToProjectCheckBox.IsChecked).DisposeWith(d);
                // The boolean is bound straight to Visibility, so the view depends on ReactiveUI
                // converting it into a Visibility value.
                this.OneWayBind(ViewModel, x => x.IsTargetScriptOutsideOfProject, x => x.addScriptToProjectInvalidIcon.Visibility).DisposeWith(d);
                this.OneWayBind(ViewModel, x => x.CanAddScriptToProject, x => x.addScriptToProjectCheckBox.Visibility).DisposeWith(d);

                // Scroll to top
                var scrollViewer = this.scriptTemplatesListBox.FindVisualChild<ScrollViewer>();
                // The ScrollViewer only exists once the list box's template has been applied, so
                // the lookup can return null and the scroll is then skipped.
                if (scrollViewer is not null)
                {
                    // This runs on every activation, so reopening the tab shows the template list
                    // from the top instead of its previous scroll position.
                    Dispatcher.Invoke(scrollViewer.ScrollToTop, System.Windows.Threading.DispatcherPriority.Input);
                }

                // Templates
                this.OneWayBind(ViewModel, x => x.ScriptTemplates, x => x.scriptTemplatesListBox.ItemsSource).DisposeWith(d);
                // This two-way binding keeps the highlighted template and the view model's chosen
                // template in step in both directions.
                this.Bind(ViewModel, x => x.SelectedScriptTemplate, x => x.scriptTemplatesListBox.SelectedItem).DisposeWith(d);

                // Bind select directory button
                this.BindCommand(ViewModel, x => x.HostViewModel.SelectDirectoryCommand, x => x.selectDirectoryButton).DisposeWith(d);
            });
        }

        #endregion
    }
}
