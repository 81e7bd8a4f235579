/*
 * Connects a table editor control to its view model. The initial table is pushed into the control
 * once. After that, the control's current source and its changed flag flow back to the view model.
 * Notification strings raised by the control are forwarded to the Information interaction. The
 * shared editor-window behaviours are then bound.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using ReactiveUI;
using Studio.Interactions;
using Studio.ViewModels.Editors;
using UI.Controls.TableEditor;

namespace Studio.Views.Editors;

public sealed partial class TableEditorView : ReactiveUserControl<TableEditorViewModel>, IEditorView
{
    
    public bool ForceClose { get; set; }

    public TableEditorView()
    {
        InitializeComponent();
        this.WhenActivated(d =>
        {
            // Set InitialDataTable only the first time when the view is being activated.
            this.WhenAnyValue(x => x.ViewModel.InitialDataTable)
                .WhereNotNull()
                .Take(1)
                .BindTo(this, v => v.tableEditor.Source)
                .DisposeWith(d);
            // Runs for every non-null source, including the first one set above, so the settings
            // always hold the table being edited.
            this.WhenAnyValue(x => x.tableEditor.Source)
                .WhereNotNull()
                .BindTo(ViewModel, x => x.DataTableSettings.Table)
                .DisposeWith(d);
            // Mirrors the control's changed flag into the view model.
            this.WhenAnyValue(v => v.tableEditor.IsTableChanged)
                .BindTo(ViewModel, vm => vm.IsTableChanged)
                .DisposeWith(d);
            this.BindCommand(ViewModel, vm => vm.AcceptChangesCommand, v => v.okButton)
                .DisposeWith(d);
            // Each notification starts its own Information interaction, and SelectMany lets
            // several run at once. Subscribe starts the chain.
            Observable.FromEventPattern<string>(
                    handler => tableEditor.NotificationOccurred += handler,
                    handler => tableEditor.NotificationOccurred -= handler)
                .SelectMany(ep => MessageInteractions.Information.Handle(ep.EventArgs))
                .Subscribe()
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
        });
    }
}
