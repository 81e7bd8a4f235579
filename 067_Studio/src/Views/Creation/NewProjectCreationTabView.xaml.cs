/*
 * Code-behind for the project-creation tab. It connects the name and directory text boxes, the
 * directory picker button and the template list to the tab's view model through ReactiveUI
 * bindings. The read-only flag and the picker command come from the host view model rather than
 * the tab's own. Every binding is created on activation and registered with the activation's
 * disposable, so it is torn down on deactivation.
 */
using DynamicData;
using ReactiveUI;
using Studio.Extensions;
using Studio.Resources;
using Studio.ViewModels.Creation;
using System.Reactive.Disposables;
using System.Windows;
using System.Windows.Controls;
using static UI.Extensions;

namespace Studio.Views.Creation
{
    [SingleInstanceView]
    public partial class NewProjectCreationTabView : ReactiveUserControl<NewProjectCreationTabViewModel>
    {
        #region Constructors

        public NewProjectCreationTabView()
        {
            // Must run before the bindings are created, because they refer to the named controls
            // that the XAML creates.
            InitializeComponent();

            // Bind view model to controls
            this.WhenActivated(d =>
            {
                // Files
                this.Bind(ViewModel, x => x.ProjectName, x => x.projectNameTextBox.Text).DisposeWith(d);
                this.Bind(ViewModel, x => x.DirectoryPath, x => x.projectDirectoryPathTextBox.Text).DisposeWith(d);
                // This is one-way because the view only shows the host's read-only state and never
                // writes it back.
                this.OneWayBind(ViewModel, x => x.HostViewModel.IsDirectoryPathReadOnly, x => x.projectDirectoryPathTextBox.IsReadOnly).DisposeWith(d);
                this.BindCommand(ViewModel, x => x.HostViewModel.SelectDirectoryCommand, x => x.selectDirectoryButton).DisposeWith(d);

                // Templates
                this.OneWayBind(ViewModel, x => x.ProjectTemplates, x => x.projectTemplatesListBox.ItemsSource).DisposeWith(d);
                // This is two-way, so a user selection updates the view model and a selection set
                // in code highlights the matching list item.
                this.Bind(ViewModel, x => x.SelectedProjectTemplate, x => x.projectTemplatesListBox.SelectedItem).DisposeWith(d);
            });
        }

        #endregion
    }
}
