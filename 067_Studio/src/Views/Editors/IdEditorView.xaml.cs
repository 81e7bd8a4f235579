/*
 * Binds the single-text-box ID editor to its view model: the box text to Input, the OK button to
 * AcceptChangesCommand, plus the window-title, Esc-to-close and closing helpers, all disposed when
 * the control deactivates.
 */
using ReactiveUI;
using Studio.ViewModels.Editors;
using System.Reactive.Disposables;

namespace Studio.Views.Editors
{
    public partial class IdEditorView : ReactiveUserControl<IdEditorViewModel>, IEditorView
    {
        public bool ForceClose { get; set; }
        public IdEditorView()
        {
            this.InitializeComponent();

            this.WhenActivated(d =>
            {
                // Two-way, so typing updates Input and any view-model change to Input rewrites the
                // box text.
                this.Bind(this.ViewModel, vm => vm.Input, v => v.TextBox.Text)
                    .DisposeWith(d);

                this.BindCommand(this.ViewModel, vm => vm.AcceptChangesCommand, v => v.OkButton)
                    .DisposeWith(d);

                this.BindWindowTitleToEditorName(this.ViewModel)
                    .DisposeWith(d);

                this.BindCloseWindowOnEscKey(this.ViewModel)
                    .DisposeWith(d);

                this.BindClosingEditorWindowLogic(this.ViewModel)
                    .DisposeWith(d);

                this.BindForceCloseEditorWindowInteraction(this.ViewModel)
                    .DisposeWith(d);

                this.BindClosingEditorDialogInteraction(this.ViewModel)
                    .DisposeWith(d);
            });
        }
    }
}
