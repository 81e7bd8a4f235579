/*
 * Shows a project template's name and description in two read-only text blocks. Both are bound one
 * way from the view model's Model while the view is active.
 */
using System.Reactive.Disposables;
using ReactiveUI;
using Studio.ViewModels.Creation;

namespace Studio.Views.Creation
{
    public partial class ProjectTemplateView
    {
        public ProjectTemplateView()
        {
            this.InitializeComponent();
            this.WhenActivated(
                d =>
                {
                    this.OneWayBind(ViewModel, vm => vm.Model.Name, v => v.nameTextBlock.Text)
                        .DisposeWith(d);
                    this.OneWayBind(ViewModel, vm => vm.Model.Description, v => v.descriptionTextBlock.Text)
                        .DisposeWith(d);
                });
        }
    }
}
