/*
 * Hosts routed property editor pages inside an editor window. When the view activates, it wires up
 * the router, the mode-switch and OK buttons, and the shared editor-window behaviours. It also
 * registers handlers that answer information and error message interactions with message boxes
 * owned by the editor window. Every binding and handler is tied to the activation scope, so all of
 * them are released when the view deactivates.
 */
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using ReactiveUI;
using Studio.Interactions;
using Studio.ViewModels.Editors;
using UI;
using UI.Windows;

namespace Studio.Views.Editors;

public partial class PropertyEditorScreenView : ReactiveUserControl<PropertyEditorScreenViewModel>, IEditorView
{
    public bool ForceClose { get; set; }

    public PropertyEditorScreenView()
    {
        InitializeComponent();
        this.WhenActivated(d =>
        {
            this.OneWayBind(ViewModel, vm => vm.Router, 
                v => v.ViewHost.Router)
                .DisposeWith(d);
            // Visibility follows the current command's CanExecute stream, and Switch drops the old
            // stream when the command object is replaced. A null command maps to false, so the
            // button is not shown.
            this.WhenAnyValue(v => v.ViewModel.SwitchEditorMode,
                    command => command?.CanExecute ?? Observable.Return(false))
                .Switch()
                .BindTo(this, v => v.SwitchEditorButton.Visibility)
                .DisposeWith(d);
            this.BindCommand(ViewModel, vm => vm.SwitchEditorMode, 
                    v => v.SwitchEditorButton)
                .DisposeWith(d);
            this.BindCommand(ViewModel, vm => vm.AcceptChangesCommand, 
                    v => v.OkButton)
                .DisposeWith(d);
            this.BindWindowTitleToEditorName(ViewModel)
                .DisposeWith(d);
            this.BindCloseWindowOnEscKey(ViewModel)
                .DisposeWith(d);
            this.BindClosingEditorWindowLogic(ViewModel)
                .DisposeWith(d);
            this.BindForceCloseEditorWindowInteraction(ViewModel)
                .DisposeWith(d);
            this.BindClosingEditorDialogInteraction(ViewModel)
                .DisposeWith(d);
            // The handler is registered only while this view is active. It runs on the main-thread
            // scheduler because it reads the window and shows a dialog. SetOutput completes the
            // interaction for the caller.
            MessageInteractions.Information.RegisterHandler(context =>
            {
                return Observable.Start(() =>
                {
                    Window editorWindow = this.GetWindow();
                    MessageBoxes.Show(editorWindow, context.Input, editorWindow.Title, MessageBoxButton.OK);
                    context.SetOutput(System.Reactive.Unit.Default);
                }, RxApp.MainThreadScheduler);
            }).DisposeWith(d);
            // Handles error interactions the same way, but shows an error box that uses the editor
            // window's title.
            MessageInteractions.UnhandledObservableError.RegisterHandler(interaction =>
            {
                return Observable.Start(() =>
                {
                    Window editorWindow = this.GetWindow();
                    MessageBoxes.ShowError(editorWindow, MessageBoxButton.OK, interaction.Input, editorWindow.Title);
                    interaction.SetOutput(System.Reactive.Unit.Default);
                }, RxApp.MainThreadScheduler);
            }).DisposeWith(d);
        });
    }
}
