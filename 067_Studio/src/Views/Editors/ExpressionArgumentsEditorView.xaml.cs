/*
 * Binds an expression-arguments editor view model to a data grid, toolbar buttons and, when it
 * runs as a dialog, its host window. Every binding is created inside WhenActivated and disposed
 * together on deactivation. Column visibility and read-only state follow view-model flags, Delete
 * on a grid cell runs RemoveArgument, and an interaction opens a modal window to edit one
 * argument. In dialog mode, OK and Escape set the window's DialogResult, and the window-closing
 * helpers are disposed once IsDialog becomes true.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using ReactiveUI;
using Studio.ViewModels.Editors;
using UI;

namespace Studio.Views.Editors
{
    public partial class ExpressionArgumentsEditorView : ReactiveUserControl<ExpressionArgumentsEditorViewModel>,
        IEditorView
    {
        #region Contructors

        public ExpressionArgumentsEditorView()
        {
            InitializeComponent();
            // Subscriptions added to d end when the view deactivates, so activating again rebuilds
            // them without stacking duplicate handlers.
            this.WhenActivated(d =>
            {
                // ReactiveUI converts the bool to Visibility, so true shows the button panel and
                // false collapses it.
                this.OneWayBind(ViewModel,
                        vm => vm.AllowEditingCollection,
                        v => v.ButtonPanel.Visibility)
                    .DisposeWith(d);

                // CornerRadius takes top-left, top-right, bottom-right, bottom-left, so (0, 4, 4,
                // 0) squares only the left corners while editing is allowed; otherwise all four
                // corners are rounded at 4.
                this.OneWayBind(ViewModel,
                        vm => vm.AllowEditingCollection,
                        v => v.ArgumentsDataGridPanel.CornerRadius,
                        canEdit => canEdit ? new CornerRadius(0, 4, 4, 0) : new CornerRadius(4))
                    .DisposeWith(d);

                this.OneWayBind(ViewModel,
                        vm => vm.ShowType,
                        v => v.typeColumn.Visibility)
                    .DisposeWith(d);

                this.OneWayBind(ViewModel,
                        vm => vm.TypeIsReadOnly,
                        v => v.typeColumn.IsReadOnly)
                    .DisposeWith(d);

                this.OneWayBind(ViewModel,
                        vm => vm.ShowDescription,
                        v => v.descriptionColumn.Visibility)
                    .DisposeWith(d);

                this.OneWayBind(ViewModel,
                        vm => vm.ShowIsRequired,
                        v => v.isRequiredColumn.Visibility)
                    .DisposeWith(d);

                this.OneWayBind(ViewModel,
                        vm => vm.Arguments,
                        v => v.ArgumentsDataGrid.ItemsSource)
                    .DisposeWith(d);

                // This binding is two-way, so the grid's selection and SelectedArgument stay in
                // step in both directions.
                this.Bind(ViewModel,
                    vm => vm.SelectedArgument,
                    v => v.ArgumentsDataGrid.SelectedItem)
                    .DisposeWith(d);

                // The key counts only when its original source is a DataGridCell, so Delete typed
                // into a cell's edit box is left alone; marking it handled stops the DataGrid from
                // also acting on the key.
                this.ArgumentsDataGrid.Events()
                    .PreviewKeyDown
                    .Where(e => e.Key == Key.Delete && e.OriginalSource is DataGridCell)
                    .Do(e => e.Handled = true)
                    .Select(_ => Unit.Default)
                    .InvokeCommand(this, v => v.ViewModel.RemoveArgument)
                    .DisposeWith(d);

                // The window must be created on the UI thread, so the work runs on the main-thread
                // scheduler; ShowDialog blocks until the window closes, and only then does
                // SetOutput complete the interaction.
                this.BindInteraction(ViewModel,
                        vm => vm.ShowArgumentEditor,
                        context =>
                            Observable.Start(() =>
                                {
                                    new ArgumentItemEditorWindow
                                        {
                                            ViewModel = context.Input,
                                            Owner = this.GetWindow()
                                        }
                                        .ShowDialog();
                                    context.SetOutput(Unit.Default);
                                },
                                RxApp.MainThreadScheduler))
                    .DisposeWith(d);

                this.BindCommand(ViewModel,
                        vm => vm.ImportArguments,
                        v => v.ImportArgumentsButton)
                    .DisposeWith(d);

                this.BindCommand(ViewModel,
                        vm => vm.AddArgument,
                        v => v.AddArgumentButton)
                    .DisposeWith(d);

                this.BindCommand(ViewModel,
                        vm => vm.RemoveAllArguments,
                        v => v.RemoveAllArgumentsButton)
                    .DisposeWith(d);

                this.BindCommand(ViewModel,
                        vm => vm.AcceptChangesCommand,
                        v => v.OkButton)
                    .DisposeWith(d);

                // OK still runs AcceptChangesCommand through BindCommand and, in dialog mode, also
                // sets DialogResult to true through the merge below.
                var ok = this.OkButton.Events()
                    .Click
                    .Do(e => e.Handled = true)
                    .Where(_ => ViewModel.IsDialog)
                    .Select(_ => true);
                var esc = this.GetWindow()
                    .Events()
                    .KeyDown
                    .Where(e => ViewModel.IsDialog && e.Key == Key.Escape)
                    .Do(e => e.Handled = true)
                    .Select(_ => false);

                // OK yields true and Escape yields false; setting DialogResult on a window opened
                // with ShowDialog also closes it.
                Observable.Merge(ok, esc)
                    .BindTo(this.GetWindow(), window => window.DialogResult)
                    .DisposeWith(d);

                this.BindWindowTitleToEditorName(ViewModel)
                    .DisposeWith(d);

                this.BindCloseWindowOnEscKey(ViewModel)
                    .DisposeWith(d);

                // These bindings go into their own CompositeDisposable, so they can be dropped
                // early while still being disposed with d otherwise.
                var extensionsDisposable = new CompositeDisposable()
                    .DisposeWith(d);
                this.BindClosingEditorWindowLogic(ViewModel)
                    .DisposeWith(extensionsDisposable);
                this.BindForceCloseEditorWindowInteraction(ViewModel)
                    .DisposeWith(extensionsDisposable);
                this.BindClosingEditorDialogInteraction(ViewModel)
                    .DisposeWith(extensionsDisposable);
                // When IsDialog becomes true, the closing helpers are disposed, leaving the
                // DialogResult path above to close the window.
                this.WhenAnyValue(v => v.ViewModel!.IsDialog)
                    .Where(isDialog => isDialog)
                    .Subscribe(_ =>
                    {
                        extensionsDisposable.Dispose();
                    })
                    .DisposeWith(d);
            });
        }

        #endregion

        public bool ForceClose { get; set; }
    }
}
