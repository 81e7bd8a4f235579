/*
 * Edits an Excel cell or range step property through an embedded code editor. When the view
 * activates, it links the editor to the step property view model in both directions, mirrors
 * read-only, error and warning state, and turns a click on a read-only editor into the edit
 * command. It also fetches a context-variable list, its popup and a toggle button from the
 * editor's template, so that picking a variable replaces the value. It answers the view model's
 * selector interaction by opening a separate range selector window.
 */
using VALVINOR.Core.CustomProperty;
using ReactiveUI;
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows;
using Studio.ViewModels.ProjectScreen.Panels;
using UI;
using Studio.ViewModels.ProjectScreen.Tools.ExcelRangeSelector;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Studio.Views.ProjectScreen.Tools.ExcelRangeSelector;
using Studio.Project.Controls.Editors;
using VALVINOR.Core.Attributes;
using UI.Controls;

namespace Studio.Views.ProjectScreen.Panels.StepProperties.Properties.Item
{
    [PropertyView(new[] { "ExcelCellRangeSelector", "ExcelCellSelector" })]
    public partial class ExcelCellRangeSelectorView : ReactiveUserControl<StepPropertyValueEditorViewModel>
    {
        // Read by the view-model-to-view converter of the text binding below, so a closed document
        // keeps its own text.
        private bool IsEditorDocumentClosed => propertyValueEditor.IsDocumentClosed;
        // Fraction of the owner window used for the selector window; an owner of 1000 by 800 gives
        // 800 by 640.
        private const float SizeMultiplier = 0.8f;
        private CodeEditorNew CodeEditor => propertyValueEditor.CodeEditor;

        // This and the next two are set from the code editor's template during activation, so they
        // are null before the first activation.
        internal ListBox ContextVariablesComboBox { get; private set; }
        internal Popup ContextVariablesComboBoxPopup { get; private set; }
        internal RaldeVoToggleButton OpenPopupBtn { get; private set; }

        public ExcelCellRangeSelectorView()
        {
            InitializeComponent();

            this.WhenActivated(d =>
            {
                // Seeds the editor with the current value before the bindings exist; with no
                // StepPropertyValue the editor starts empty.
                propertyValueEditor.Text = ViewModel.StepPropertyValue?.ValueRepresentation ?? string.Empty;

                buttonList.StepPropertyViewModel = ViewModel;

                this.OneWayBind(ViewModel,
                        vm => vm.IsBeingEdited,
                        v => v.propertyValueEditor.CodeEditor.IsReadOnly)
                    .DisposeWith(d);

                // A click on a read-only editor asks the view model to start editing, so the
                // editor acts as its own edit trigger.
                propertyValueEditor.Events().PreviewMouseLeftButtonDown
                    .Where(_ => propertyValueEditor.CodeEditor.IsReadOnly)
                    .Select(_ => Unit.Default)
                    .InvokeCommand(this, v => v.ViewModel.EditProperty)
                    .DisposeWith(d);

                // Editor text reaches the view model only through this signal: Skip(1) drops the
                // initial text, and the throttle waits 700 ms after the last keystroke. Typing
                // A1:B2 quickly therefore yields one update, and DistinctUntilChanged drops
                // repeats. Going to the view, null becomes empty, and a closed document keeps its
                // current text instead of taking the model value.
                this.Bind(ViewModel,
                        vm => vm.StepPropertyValue.ValueRepresentation,
                        v => v.propertyValueEditor.Document.Text,
                        this.WhenAnyValue(x => x.propertyValueEditor.Document.Text).Skip(1)
                            .Throttle(TimeSpan.FromMilliseconds(700), RxApp.MainThreadScheduler)
                            .DistinctUntilChanged(),
                        value => IsEditorDocumentClosed ? propertyValueEditor.Document.Text : value ?? string.Empty,
                        value => value)
                    .DisposeWith(d);

                this.OneWayBind(ViewModel,
                    vm => vm.ScriptContext,
                    v => v.propertyValueEditor.ScriptContext)
                    .DisposeWith(d);

                this.OneWayBind(ViewModel,
                    vm => vm.ScriptDocument,
                    v => v.propertyValueEditor.ScriptDocument)
                    .DisposeWith(d);

                this.OneWayBind(ViewModel,
                    vm => vm.StepPropertyValue,
                    v => v.propertyValueEditor.EditableStepPropertyValue)
                    .DisposeWith(d);

                var hostBindingDisposable = new CompositeDisposable();

                var panelViewModel = this.FindVisualAncestor<StepPropertiesPanelView>()?.ViewModel;
                if (panelViewModel != null)
                {
                    panelViewModel
                        .WhenAnyValue(vm => vm.Step)
                        .Skip(1)
                        .Subscribe(_ => { hostBindingDisposable.Dispose(); })
                        .DisposeWith(d);
                }
                else
                {
                    hostBindingDisposable.DisposeWith(d);
                }

                // Leaving the editor collapses its selection to the start; the event source may be
                // the pooling wrapper or the plain editor, so both are handled.
                propertyValueEditor
                    .Events()
                    .LostFocus
                    .Subscribe(e =>
                    {
                        if (e.Source is CodeEditorNewPooling poolingEditor)
                        {
                            poolingEditor.CodeEditor.Select(0, 0);
                        }
                        else if (e.Source is CodeEditorNew codeEditor)
                        {
                            codeEditor.Select(0, 0);
                        }
                    }).DisposeWith(d);

                // Direct casts throw if a template element of this name has another type.
                ContextVariablesComboBox = (ListBox)CodeEditor.FindTemplateElement("ContextVariablesComboBox");
                ContextVariablesComboBoxPopup = (Popup)CodeEditor.FindTemplateElement("ContextVariablesComboBoxPopup");
                OpenPopupBtn = (RaldeVoToggleButton)CodeEditor.FindTemplateElement("OpenPopupBtn");

                // Picking a context variable overwrites the whole value representation with it;
                // WhereNotNull keeps the reset below from clearing the value.
                this.WhenAnyValue(v => v.ContextVariablesComboBox.SelectedItem)
                    .WhereNotNull()
                    .BindTo(this, v => v.ViewModel.StepPropertyValue.ValueRepresentation)
                    .DisposeWith(d);

                // Clearing the selection when the popup closes lets the same variable be chosen
                // again next time.
                ContextVariablesComboBoxPopup.Events().Closed
                    .Select(_ => (object?)null)
                    .BindTo(this, v => v.ContextVariablesComboBox.SelectedItem)
                    .DisposeWith(d);

                // Unchecks the toggle when it loses focus, which keeps the toggle from staying
                // checked after focus moves elsewhere.
                OpenPopupBtn.Events().LostFocus.Subscribe(_ => OpenPopupBtn.IsChecked = false).DisposeWith(d);

                // The boolean is converted to Visibility, so an empty variable list is hidden.
                this.WhenAnyValue(v => v.ContextVariablesComboBox.HasItems).BindTo(this, v => v.ContextVariablesComboBox.Visibility).DisposeWith(d);

                // Validation state may change off the UI thread, so this binding and the next
                // three marshal onto the dispatcher before touching the icons.
                this.WhenAnyValue(v => v.ViewModel.StepPropertyValue.HaveErrors)
                    .ObserveOnDispatcher()
                    .BindTo(this, v => v.PropertyErrorIcon.Visibility)
                    .DisposeWith(d);
                this.WhenAnyValue(v => v.ViewModel.StepPropertyValue.ErrorString)
                    .ObserveOnDispatcher()
                    .BindTo(this, v => v.PropertyErrorIcon.ToolTip)
                    .DisposeWith(d);

                this.WhenAnyValue(v => v.ViewModel.StepPropertyValue.HasWarnings)
                    .ObserveOnDispatcher()
                    .BindTo(this, v => v.propertyWarningIcon.Visibility)
                    .DisposeWith(d);
                this.WhenAnyValue(v => v.ViewModel.StepPropertyValue.WarningsString)
                    .ObserveOnDispatcher()
                    .BindTo(this, v => v.propertyWarningIcon.ToolTip)
                    .DisposeWith(d);

                // Registers the handler below for the view model's ShowExcelCellRangeSelector
                // interaction for as long as the view stays active.
                this.BindInteraction(ViewModel, vm => vm.ShowExcelCellRangeSelector, ShowExcelCellRangeSelectorHandler);
            });
        }

        // Opens the selector window without a modal loop and sets the output at once, so the view
        // model's await ends right away, not when the window closes.
        private Task ShowExcelCellRangeSelectorHandler(IInteractionContext<Unit, Unit> context)
        {
            var excelCellRangeSelector = new ExcelRangeSelectorWindowView();

            var parentWindow = this.GetWindow();

            excelCellRangeSelector.Owner = parentWindow;
            // Single-cell mode is chosen only when the property type is ExcelCellSelector; any
            // other type opens range selection.
            var isSingleCell = ViewModel!.StepPropertyValue.Property.Type == typeof(ExcelCellSelector);
            excelCellRangeSelector.Width = parentWindow.Width * SizeMultiplier;
            excelCellRangeSelector.Height = parentWindow.Height * SizeMultiplier;
            excelCellRangeSelector.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            excelCellRangeSelector.ViewModel = new ExcelRangeSelectorWindowViewModel(ViewModel)
            {
                IsSingleCell = isSingleCell
            };

            excelCellRangeSelector.Show();

            context.SetOutput(Unit.Default);
            return Task.CompletedTask;
        }
    }
}
