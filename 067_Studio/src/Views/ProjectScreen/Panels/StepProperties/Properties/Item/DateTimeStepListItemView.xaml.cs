/*
 * Edits one DateTime step property in a WPF list item, keeping a script code editor's text in sync
 * with the view model's value representation. On activation it wires the editor, a popup list of
 * context variables whose type fits the property, error and warning icons, and a date-time picker
 * that answers the view model's ShowDateTimePicker interaction. Every subscription is added to the
 * activation's disposable so deactivation tears it down. The editor must be initialized before
 * activation, and LocalBindings runs inside activation so the editor's template parts exist when
 * it looks them up.
 */
using VALVINOR;
using VALVINOR.Core.Attributes;
using VALVINOR.Engine;
using Studio.Eventing;
using Studio.Exceptions;
using Studio.Project.Controls.Editors;
using Studio.Project.Controls.UserControls;
using Studio.Services;
using Studio.Settings;
using Studio.ViewModels.ProjectScreen;
using Studio.ViewModels.ProjectScreen.Panels;
using ReactiveUI;
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Xceed.Wpf.Toolkit;
using Xceed.Wpf.Toolkit.Primitives;
using UI;
using UI.Controls;

namespace Studio.Views.ProjectScreen.Panels.StepProperties.Properties.Item
{
    [PropertyView("DateTime")]
    public partial class DateTimeStepListItemView : ReactiveUserControl<StepPropertyValueEditorViewModel>
    {
        public DateTimeStepListItemView()
        {
            this.InitializeComponent();

            this.propertyValueEditor.Initialize();

            this.WhenActivated(d =>
            {
                // Seeds the editor before the two-way binding starts; a null StepPropertyValue
                // shows an empty editor.
                this.propertyValueEditor.Text = this.ViewModel.StepPropertyValue?.ValueRepresentation ?? string.Empty;

                // Two-way binding whose view-to-model push is driven by the signal below: the
                // initial text is skipped, and edits reach the model only after 700 ms of quiet,
                // so three keystrokes 200 ms apart give one update. Once the document is closed,
                // the model-to-view converter returns the editor's own text, so model changes no
                // longer overwrite it.
                this.Bind(
                        this.ViewModel,
                        vm => vm.StepPropertyValue.ValueRepresentation,
                        v => v.propertyValueEditor.Document.Text,
                        this.WhenAnyValue(x => x.propertyValueEditor.Document.Text)
                            .Skip(1)
                            .Throttle(TimeSpan.FromMilliseconds(700), RxApp.MainThreadScheduler)
                            .DistinctUntilChanged(),
                        value => this.IsEditorDocumentClosed ? this.propertyValueEditor.Document.Text : value,
                        value => value
                    ).DisposeWith(d);

                this.OneWayBind(
                    this.ViewModel,
                    vm => vm.ScriptContext,
                    v => v.propertyValueEditor.ScriptContext
                ).DisposeWith(d);

                this.OneWayBind(
                    this.ViewModel,
                    vm => vm.ScriptDocument,
                    v => v.propertyValueEditor.ScriptDocument
                ).DisposeWith(d);

                this.OneWayBind(
                    this.ViewModel,
                    vm => vm.StepPropertyValue,
                    v => v.propertyValueEditor.EditableStepPropertyValue
                ).DisposeWith(d);

                CompositeDisposable hostBindingDisposable = new CompositeDisposable();

                // When an enclosing StepPropertiesPanelView exists, the first change of its Step
                // after the current one disposes hostBindingDisposable; with no such ancestor it
                // is disposed with the activation instead.
                if (this.FindVisualAncestor<StepPropertiesPanelView>()?.ViewModel is { } viewModel)
                {
                    viewModel
                        .WhenAnyValue(vm => vm.Step)
                        .Skip(1)
                        .Subscribe(_ => hostBindingDisposable.Dispose())
                        .DisposeWith(d);
                }
                else
                {
                    hostBindingDisposable.DisposeWith(d);
                }

                this
                    .propertyValueEditor
                    .Events()
                    .LostFocus
                    .Subscribe(e =>
                    {
                        // Clearing the selection on focus loss; a pooled editor wraps the real
                        // CodeEditorNew, so selection goes through its inner editor, and other
                        // sources are ignored.
                        switch (e.Source)
                        {
                            case CodeEditorNewPooling c:
                                c.CodeEditor.Select(0, 0);
                                break;
                            case CodeEditorNew c2:
                                c2.Select(0, 0);
                                break;
                        }
                    })
                    .DisposeWith(d);

                // bindings to the code editor
                LocalBindings(d);

                // SettingsUpdated is marshalled to the main thread, and the font scale is written
                // only when it differs, so unrelated setting changes leave the editor untouched.
                Observable
                    .FromEventPattern
                    (
                        e => ApplicationSettings.Default.SettingsUpdated += e,
                        e => ApplicationSettings.Default.SettingsUpdated -= e
                    )
                    .ObserveOn(RxApp.MainThreadScheduler)
                    .Subscribe(_ =>
                    {
                        if (this.propertyValueEditor.FontScale != ApplicationSettings.Default.CodeEditorFontScale)
                        {
                            this.propertyValueEditor.FontScale = ApplicationSettings.Default.CodeEditorFontScale;
                        }
                    })
                    .DisposeWith(d);

                // Runs on deactivation and marks the document closed, which switches the converter
                // above to keep the editor's text.
                Disposable.Create(() => this.propertyValueEditor.IsDocumentClosed = true).DisposeWith(d);
            });
        }

        public bool IsEditorDocumentClosed => this.propertyValueEditor.IsDocumentClosed;

        public CodeEditorNew CodeEditor => this.propertyValueEditor.CodeEditor;

        internal ListBox ContextVariablesComboBox { get; private set; }

        internal Popup ContextVariablesComboBoxPopup { get; private set; }

        internal RaldeVoToggleButton OpenPopupBtn { get; private set; }

        /// <summary>
        /// Looks up template parts by names equal to the property names; a missing part or one of
        /// another type makes the cast fail, so the template must define all three.
        /// </summary>
        private void LocalBindings(CompositeDisposable d)
        {
            this.ContextVariablesComboBox = (ListBox)this.CodeEditor.FindTemplateElement(nameof(this.ContextVariablesComboBox));
            this.ContextVariablesComboBoxPopup = (Popup)this.CodeEditor.FindTemplateElement(nameof(this.ContextVariablesComboBoxPopup));
            this.OpenPopupBtn = (RaldeVoToggleButton)this.CodeEditor.FindTemplateElement(nameof(this.OpenPopupBtn));

            // Each change of IsIn rebuilds the inner query and Switch drops the previous one. The
            // inner query lists the names of context variables whose type is assignable to the
            // property's type, sorted by name, and a null ScriptContext yields an empty list.
            this.WhenAnyValue(
                    v => v.ViewModel.StepPropertyValue.Property.IsIn
                )
                .Select(_ =>

                    this.WhenAnyValue(
                        v => v.ViewModel.StepPropertyValue.Property,
                        v => v.ViewModel.ScriptContext,
                        (property, context) => (context ?? Enumerable.Empty<ContextVariable>())
                            .Where(variable => property.Type.IsAssignableFrom(variable.Type))
                            .Select(variable => variable.Name)
                            .OrderBy(name => name)
                    )
                )
                .Switch()
                .BindTo(this, v => v.ContextVariablesComboBox.ItemsSource)
                .DisposeWith(d);

            // Picking a variable writes its name as the value representation; nulls from clearing
            // the selection are dropped here.
            this.WhenAnyValue(v => v.ContextVariablesComboBox.SelectedItem)
                .WhereNotNull()
                .BindTo(this, v => v.ViewModel.StepPropertyValue.ValueRepresentation)
                .DisposeWith(d);

            // Closing the popup clears the selection, so picking the same variable again later
            // still raises a change.
            this.ContextVariablesComboBoxPopup
                .Events()
                .Closed
                .Select<EventArgs, object>(_ => null)
                .BindTo(this, v => v.ContextVariablesComboBox.SelectedItem)
                .DisposeWith(d);

            // Keeps the toggle from staying checked once focus moves elsewhere.
            this.OpenPopupBtn
                .Events()
                .LostFocus
                .Subscribe(_ => this.OpenPopupBtn.IsChecked = false)
                .DisposeWith(d);

            // The list is hidden while no variable matches the property type.
            this.WhenAnyValue(v => v.ContextVariablesComboBox.HasItems)
                .BindTo(this, v => v.ContextVariablesComboBox.Visibility)
                .DisposeWith(d);

            // Error and warning state is moved onto the dispatcher before it touches the icons.
            this
                .WhenAnyValue(v => v.ViewModel.StepPropertyValue.HaveErrors)
                .ObserveOnDispatcher()
                .BindTo(this, v => v.PropertyErrorIcon.Visibility)
                .DisposeWith(d);

            this
                .WhenAnyValue(v => v.ViewModel.StepPropertyValue.ErrorString)
                .ObserveOnDispatcher()
                .BindTo(this, v => v.PropertyErrorIcon.ToolTip)
                .DisposeWith(d);

            this
                .WhenAnyValue(v => v.ViewModel.StepPropertyValue.HasWarnings)
                .ObserveOnDispatcher()
                .BindTo(this, v => v.propertyWarningIcon.Visibility)
                .DisposeWith(d);

            this
                .WhenAnyValue(v => v.ViewModel.StepPropertyValue.WarningsString)
                .ObserveOnDispatcher()
                .BindTo(this, v => v.propertyWarningIcon.ToolTip)
                .DisposeWith(d);

            this.BindCommand(
                    this.ViewModel,
                    vm => vm.EditProperty,
                    v => v.EditPropertyButton
                )
                .DisposeWith(d);

            // The edit button shows only while EditProperty can execute.
            this.WhenAnyObservable(v => v.ViewModel.EditProperty.CanExecute)
                .BindTo(this, v => v.EditPropertyButton.Visibility)
                .DisposeWith(d);

            this.BindCommand(
                    this.ViewModel,
                    vm => vm.SelectDateTime,
                    v => v.SelectDateTimeButton
                )
                .DisposeWith(d);

            // Any value that is not a DateTime clears the picker instead of failing the binding.
            this.OneWayBind(
                    this.ViewModel,
                    vm => vm.StepPropertyValue.Value,
                    v => v.SelectDateTimeCalendar.Value,
                    (value) => (value is DateTime dateTime) ? dateTime : (DateTime?)null
                )
                .DisposeWith(d);

            // Handles the view model's request to pick a date: it opens the picker, waits for it
            // to close and returns the chosen value as the interaction output.
            this.BindInteraction(this.ViewModel, vm => vm.ShowDateTimePicker, context =>
                {
                    return Observable.StartAsync(async () =>
                        {
                            var datePicker = this.SelectDateTimeCalendar;

                            // GetValueOrDefault turns an empty picker into DateTime.MinValue, so
                            // both an empty and a minimum value start the picker at the current
                            // time.
                            if (datePicker.Value.GetValueOrDefault() == DateTime.MinValue)
                            {
                                datePicker.Value = DateTime.Now;
                            }

                            datePicker.IsOpen = true;
                            // WhenAnyValue first emits the current IsOpen, which is true here, so
                            // the await ends only when the picker is closed.
                            await datePicker.WhenAnyValue(c => c.IsOpen).FirstAsync(isOpen => !isOpen);

                            // Reads the picker's typed Value; an empty picker yields
                            // DateTime.MinValue.
                            var result = datePicker.Value.GetValueOrDefault();
                            // The calendar is disabled after a pick; the IsBeingEdited bindings
                            // below also write this same flag.
                            this.SelectDateTimeCalendar.IsEnabled = false;
                            context.SetOutput(result);
                        }, 
                        RxApp.MainThreadScheduler);
                }).DisposeWith(d);

            // While the property is being edited the editor is read-only, the edit button gets its
            // border, and the date button and calendar are disabled.
            this.OneWayBind(
                    this.ViewModel,
                    vm => vm.IsBeingEdited,
                    v => v.propertyValueEditor.CodeEditor.IsReadOnly
                )
                .DisposeWith(d);

            this.OneWayBind(
                    this.ViewModel,
                    vm => vm.IsBeingEdited,
                    v => v.EditPropertyButton.IsBorderEnabled
                )
                .DisposeWith(d);

            this.OneWayBind(this.ViewModel,
                    vm => vm.IsBeingEdited,
                    v => v.SelectDateTimeButton.IsEnabled, (value) => !value
                )
                .DisposeWith(d);

            this.OneWayBind(this.ViewModel,
                    vm => vm.IsBeingEdited,
                    v => v.SelectDateTimeCalendar.IsEnabled, (value) => !value
                )
                .DisposeWith(d);

            // A click on the read-only editor starts editing; InvokeCommand runs EditProperty only
            // while it can execute.
            this.propertyValueEditor
                .Events()
                .PreviewMouseLeftButtonDown
                .Where(_ => this.propertyValueEditor.CodeEditor.IsReadOnly)
                .Select(_ => Unit.Default)
                .InvokeCommand(this, v => v.ViewModel.EditProperty)
                .DisposeWith(d)
                ;
        }

    }
}
