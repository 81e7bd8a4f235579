/*
 * Hosts the editor for one step property value in a Roslyn-backed code editor, and adds buttons
 * that fill the value by picking a UI or web element, an image region, a file or directory path,
 * or a date and time. The constructor resolves a host provider, then wires everything inside
 * WhenActivated, so every binding and subscription lives only while the view is activated. Editor
 * text flows back into the view model's ValueRepresentation, and the view model feeds the editor
 * its script context, document and property. A dropdown of matching context variables can also
 * write a variable name into the value. On deactivation the editor's document is marked closed and
 * released from the host provider. UpdateCodeEditorWithHost is the IViewForCodeEditorWithHost
 * entry point that reloads the editor against a given Roslyn host.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using Studio.Assistive;
using Studio.ViewModels.ProjectScreen.Panels;
using ReactiveUI;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Activities.Interactive.Extensions;
using Studio.Settings;
using UI;
using System;
using Studio.Add_on_s.Chat.Schemas;
using Studio.Views.Extensions;
using Microsoft.CSharp;
using RoslynPad.Roslyn;
using System.Windows.Controls;
using Studio.Views.ProjectScreen.Panels.Extension;
using ICSharpCode.AvalonEdit;
using ICSharpCode.AvalonEdit.Editing;
using UI.Controls;
using Xceed.Wpf.Toolkit;
using VALVINOR.Engine;
using Splat;
using VALVINOR.Extensions;
using Studio.Project.Controls.Editors;

namespace Studio.Views.ProjectScreen.Panels
{
    [ViewContract("DefaultStepPropertyView")]
    [EVVIVIO.FeatureFlags.Feature(CodeContractor.FeatureManagement.Features.Action_Properties_3)]
    public partial class DefaultStepPropertyView : ReactiveUserControl<StepPropertyValueEditorViewModel>, IViewForCodeEditorWithHost
    {
        /// <summary>
        /// InitializeComponent must run first so that propertyValueEditor and the buttons exist
        /// before any activation code touches them.
        /// </summary>
        public DefaultStepPropertyView()
        {
            InitializeComponent();

            // Resolved once per view through Splat, and it throws if no provider is registered;
            // the deactivation cleanup below uses it to close this editor's document.
            HostProvider = Splat.Locator.Current.GetRequiredService<IRoslynPadHostProvider>();

            // The two-way text binding below skips the editor's initial text, waits for 700 ms
            // without typing, and drops repeats before writing to ValueRepresentation. While the
            // editor document is closed, its converter keeps the editor's own text instead of the
            // view model's, so a closed editor is not overwritten.
            this.WhenActivated(d =>
            {
                // Binds PropertyValueEditor (TextEditor aka PublicTextEditor) to StepPropertyValueEditorViewModel
                this.Bind(ViewModel,
                    vm => vm.StepPropertyValue.ValueRepresentation,
                    v => v.propertyValueEditor.Document.Text,
                    this.WhenAnyValue(x => x.propertyValueEditor.Document.Text)
                        .Skip(1)
                        .Throttle(TimeSpan.FromMilliseconds(700), RxApp.MainThreadScheduler)
                        .DistinctUntilChanged(),
                    value => IsEditorDocumentClosed
                        ? propertyValueEditor.Document.Text
                        : value,
                    value => value)
                    .DisposeWith(d);

                // Script context, script document and the property value itself are pushed one way
                // into the editor, which needs them for intellisense.
                this.OneWayBind(ViewModel, vm => vm.ScriptContext, v => v.propertyValueEditor.ScriptContext)
                    .DisposeWith(d);

                this.OneWayBind(ViewModel, vm => vm.ScriptDocument, v => v.propertyValueEditor.ScriptDocument)
                    .DisposeWith(d);

                this.OneWayBind(ViewModel, vm => vm.StepPropertyValue, v => v.propertyValueEditor.EditableStepPropertyValue)
                    .DisposeWith(d);

                // Synchronize CodeEditor intellisense, when step changed
                // NOTE: Normally ViewModel (StepPropertyValueEditorViewModel) should subscribe to such notifications, 
                // but StepPropertiesPanelViewModel.CurrentHostProvider is not created when View is created, that's why ViewModel can't receive such notifications in constructor.
                // Moreover, StepPropertiesPanelViewModel can be recreated (if somebody call Dispose in the middle), so it's not good option to catch notifications in StepPropertiesPanelViewModel.Initialize method.
                CompositeDisposable hostBindingDisposable = new();
                // The ancestor lookup runs at activation time, so the view must already sit under
                // a StepPropertiesPanelView with a view model. If it does, hostBindingDisposable
                // is disposed when that panel's Step changes, skipping the current step. Otherwise
                // it is disposed together with the activation.
                if (this.FindVisualAncestor<StepPropertiesPanelView>()?.ViewModel is { } viewModel)
                    viewModel.WhenAnyValue(vm => vm.Step)
                        .Skip(1)
                        .Subscribe(_ => hostBindingDisposable.Dispose())
                        .DisposeWith(d);
                else
                    hostBindingDisposable.DisposeWith(d);
                this.BindCodeEditorUpdateOnHostProviderNotification().DisposeWith(d);

                // Synchronize CodeEditor intellisense
                this.BindCodeEditorUpdateOnFocus().DisposeWith(d);

                // Reset SelectionStart to 0 when editor lost focus. It prevents selecting all text in the editor on focus 
                this.propertyValueEditor.Events().LostFocus
                    .Subscribe(
                        _ => this.propertyValueEditor.Select(0, 0)
                    )
                    .DisposeWith(d);

                // IsBeingEdited maps straight onto IsReadOnly without inversion, so the editor is
                // read-only exactly while IsBeingEdited is true.
                this.OneWayBind(ViewModel,
                        vm => vm.IsBeingEdited,
                        v => v.propertyValueEditor.IsReadOnly)
                    .DisposeWith(d);

                // The edit button's border follows the same flag without inversion.
                this.OneWayBind(ViewModel,
                    vm => vm.IsBeingEdited,
                    v => v.EditPropertyButton.IsBorderEnabled)
                    .DisposeWith(d);

                // The picker buttons below use the inverse, so they are enabled only while
                // IsBeingEdited is false.
                this.OneWayBind(ViewModel,
                    vm => vm.IsBeingEdited,
                    v => v.SelectImageButton.IsEnabled,
                    value => !value)
                    .DisposeWith(d);

                this.OneWayBind(ViewModel,
                    vm => vm.IsBeingEdited,
                    v => v.SelectFileOrDirectoryButton.IsEnabled,
                    value => !value)
                    .DisposeWith(d);

                this.OneWayBind(ViewModel,
                    vm => vm.IsBeingEdited,
                    v => v.SelectDateTimeButton.IsEnabled,
                    value => !value)
                    .DisposeWith(d);

                this.OneWayBind(ViewModel,
                        vm => vm.IsBeingEdited,
                        v => v.SelectDateTimeCalendar.IsEnabled,
                        value => !value)
                    .DisposeWith(d);

                // Edit on single left click while the editor is read-only
                this.propertyValueEditor.Events()
                    .PreviewMouseLeftButtonDown
                    .Where(_ => propertyValueEditor.IsReadOnly)
                    .Select(_ => Unit.Default)
                    .InvokeCommand(this, v => v.ViewModel.EditProperty)
                    .DisposeWith(d);

                // Intellisense filter for Default property, when box opens
                ContextVariablesComboBox = (ListBox)this.propertyValueEditor.FindTemplateElement("ContextVariablesComboBox");
                // The template parts are looked up on each activation, and the direct casts throw
                // InvalidCastException if a part of that name has another type.
                ContextVariablesComboBoxPopup = (Popup)this.propertyValueEditor.FindTemplateElement("ContextVariablesComboBoxPopup");
                OpenPopupBtn = (RaldeVoToggleButton)this.propertyValueEditor.FindTemplateElement("OpenPopupBtn");

                // Each change of Property.IsIn builds a fresh query, and Switch keeps only the
                // latest one. The list holds the names of context variables whose type the
                // property type accepts, sorted by name. For example, a string property with
                // variables x:string and y:int lists only "x", while an object property lists
                // both. A null context gives an empty list.
                this.WhenAnyValue(v => v.ViewModel!.StepPropertyValue.Property.IsIn)
                    .Select(_ => this.WhenAnyValue(
                            v => v.ViewModel!.StepPropertyValue.Property,
                            v => v.ViewModel!.ScriptContext,
                            (property, context) => (context ?? Enumerable.Empty<ContextVariable>())
                                .Where(variable => property.Type.IsAssignableFrom(variable.Type))
                                .Select(variable => variable.Name)
                                .OrderBy(name => name)))
                        .Switch()
                        .BindTo(this, v => v.ContextVariablesComboBox.ItemsSource)
                        .DisposeWith(d);

                // Picking a name writes that name as the property's text value. WhereNotNull
                // ignores the reset to null done when the popup closes.
                this.WhenAnyValue(v => v.ContextVariablesComboBox.SelectedItem)
                    .WhereNotNull()
                    .BindTo(this, v => v.ViewModel!.StepPropertyValue.ValueRepresentation)
                    .DisposeWith(d);

                // Clearing the selection on close means choosing the same name again later still
                // counts as a change and writes it again.
                ContextVariablesComboBoxPopup.Events().Closed
                    .Select(_ => (object)null)
                    .BindTo(this, v => v.ContextVariablesComboBox.SelectedItem)
                    .DisposeWith(d);

                // Unchecks the toggle button whenever it loses focus.
                OpenPopupBtn.Events().LostFocus
                    .Subscribe(_ => OpenPopupBtn.IsChecked = false)
                    .DisposeWith(d);

                // ReactiveUI turns the boolean into a Visibility, so the list is collapsed when no
                // variable matches.
                this.WhenAnyValue(v => v.ContextVariablesComboBox.HasItems)
                    .BindTo(this, v => v.ContextVariablesComboBox.Visibility)
                    .DisposeWith(d);

                // Error handling
                this.WhenAnyValue(v => v.ViewModel!.StepPropertyValue.HaveErrors)
                    .ObserveOnDispatcher()
                    .BindTo(this, v => v.PropertyErrorIcon!.Visibility)
                    .DisposeWith(d);

                // Error and warning text is moved onto the dispatcher before it is set on the
                // icons' tooltips.
                this.WhenAnyValue(v => v.ViewModel!.StepPropertyValue.ErrorString)
                    .ObserveOnDispatcher()
                    .BindTo(this, v => v.PropertyErrorIcon!.ToolTip)
                    .DisposeWith(d);

                // Warning handling
                this.WhenAnyValue(v => v.ViewModel!.StepPropertyValue.HasWarnings)
                    .ObserveOnDispatcher()
                    .BindTo(this, v => v.propertyWarningIcon.Visibility)
                    .DisposeWith(d);

                this.WhenAnyValue(v => v.ViewModel!.StepPropertyValue.WarningsString)
                    .ObserveOnDispatcher()
                    .BindTo(this, v => v.propertyWarningIcon.ToolTip)
                    .DisposeWith(d);

                // The edit button runs EditProperty and is shown only while that command can
                // execute.
                this.BindCommand(ViewModel, vm => vm.EditProperty, v => v.EditPropertyButton)
                    .DisposeWith(d);

                this.WhenAnyObservable(v => v.ViewModel!.EditProperty.CanExecute)
                    .BindTo(this, v => v.EditPropertyButton!.Visibility)
                    .DisposeWith(d);

                // The interaction handlers registered here and below answer the view model's
                // requests for dialogs and selectors for as long as the view is activated.
                this.BindShowEditorDialogInteraction()
                    .DisposeWith(d);

                // Select UI or Web Element
                this.BindCommand(ViewModel, vm => vm.SelectUiOrWebElement, v => v.SelectUiOrWebElementButton)
                    .DisposeWith(d);

                // Same pattern: each picker button is visible only while its command can execute.
                this.WhenAnyObservable(v => v.ViewModel!.SelectUiOrWebElement.CanExecute)
                    .BindTo(this, v => v.SelectUiOrWebElementButton!.Visibility)
                    .DisposeWith(d);

                this.BindShowElementSelectorInteraction()
                    .DisposeWith(d);

                this.BindShowElementSelectorErrorInteraction()
                    .DisposeWith(d);

                // Select Image
                this.BindCommand(ViewModel, vm => vm.SelectImage, v => v.SelectImageButton)
                    .DisposeWith(d);

                this.WhenAnyObservable(v => v.ViewModel!.SelectImage.CanExecute)
                    .BindTo(this, v => v.SelectImageButton!.Visibility)
                    .DisposeWith(d);

                this.BindShowScreenRegionSelectorInteraction()
                    .DisposeWith(d);

                // Select File or Directory
                this.WhenAnyObservable(v => v.ViewModel!.SelectFilePath.CanExecute,
                        v => v.ViewModel!.SelectDirectoryPath.CanExecute,
                        (canSelectFile, canSelectDirectory) => canSelectFile || canSelectDirectory)
                    .BindTo(this, v => v.SelectFileOrDirectoryButton!.Visibility)
                    .DisposeWith(d);

                // Clicking the button opens its context menu, and each menu item there is bound to
                // its own command, one for a file path and one for a directory path.
                this.SelectFileOrDirectoryButton.Events().Click
                    .Select(_ => true)
                    .BindTo(this, v => v.SelectFileOrDirectoryButton!.ContextMenu.IsOpen)
                    .DisposeWith(d);


                this.BindCommand(ViewModel, vm => vm.SelectFilePath, v => v.SelectFilePathMenuItem)
                    .DisposeWith(d);

                this.BindShowFileDialogInteraction()!
                    .DisposeWith(d);


                this.BindCommand(ViewModel, vm => vm.SelectDirectoryPath, v => v.SelectDirectoryPathMenuItem)
                    .DisposeWith(d);

                this.BindShowDirectoryDialogInteraction()
                    .DisposeWith(d);

                // Select Date & Time
                this.BindCommand(ViewModel, vm => vm.SelectDateTime, v => v.SelectDateTimeButton)
                    .DisposeWith(d);

                // A ReactiveCommand reports that it cannot execute while it is running, so
                // IsExecuting is OR-ed in to keep the button visible while the picker is open.
                this.WhenAnyObservable(v => v.ViewModel!.SelectDateTime.CanExecute,
                        v => v.ViewModel!.SelectDateTime.IsExecuting,
                        (canExecute, isExecuting) => canExecute || isExecuting)
                    .BindTo(this, v => v.SelectDateTimeButton!.Visibility)
                    .DisposeWith(d);

                // Only a DateTime value is shown in the picker. Any other value leaves it empty.
                this.OneWayBind(ViewModel,
                        vm => vm.StepPropertyValue.Value,
                        v => v.SelectDateTimeCalendar.Value,
                        value => value is DateTime dateTime ? dateTime : (DateTime?)null)
                    .DisposeWith(d);

                // Answers ShowDateTimePicker on the UI thread: opens the picker, waits until the
                // user closes it, then returns the chosen value as the interaction output.
                this.BindInteraction(ViewModel, vm => vm.ShowDateTimePicker, context => Observable.StartAsync(async () =>
                    {
                        var dateTimePicker = this.SelectDateTimeCalendar;

                        // An empty picker, or one holding default(DateTime), starts at the current
                        // time rather than at year one.
                        if (dateTimePicker.Value.GetValueOrDefault() == default) dateTimePicker.Value = DateTime.Now;
                        dateTimePicker.IsOpen = true;
                        // WhenAnyValue first emits the current true, so FirstAsync completes only
                        // on the first later false, that is, when the picker closes.
                        await dateTimePicker.WhenAnyValue(c => c.IsOpen)
                            .FirstAsync(isOpen => !isOpen);

                        // If the user cleared the picker, the output is default(DateTime).
                        var dateTime = dateTimePicker.Value.GetValueOrDefault();
                        context.SetOutput(dateTime);
                    }, RxApp.MainThreadScheduler))
                    .DisposeWith(d);


                // Update font scale 
                Observable.FromEventPattern(
                        handler => ApplicationSettings.Default.SettingsUpdated += handler,
                        handler => ApplicationSettings.Default.SettingsUpdated -= handler)
                    .ObserveOn(RxApp.MainThreadScheduler)
                    .Subscribe(_ =>
                    {
                        // Assigns the scale only when it differs, since SettingsUpdated fires for
                        // any setting change.
                        if (propertyValueEditor.FontScale != ApplicationSettings.Default.CodeEditorFontScale)
                            propertyValueEditor.FontScale = ApplicationSettings.Default.CodeEditorFontScale;
                    })
                    .DisposeWith(d);

                // Runs when the activation is disposed.
                Disposable.Create(() =>
                {
                    // The flag is set before the host closes the document. After that,
                    // IsEditorDocumentClosed is true, and the text binding's converter keeps the
                    // editor text.
                    propertyValueEditor.IsDocumentClosed = true;
                    HostProvider.CloseDocument(propertyValueEditor.DocumentId);
                })
                    .DisposeWith(d);
            });
        }

        /// <summary>
        /// Read by the text binding's converter in the constructor.
        /// </summary>
        public bool IsEditorDocumentClosed => propertyValueEditor.IsDocumentClosed;
        public CodeEditorNew? CodeEditor => propertyValueEditor;
        public IRoslynPadHostProvider HostProvider { get; }

        /// <summary>
        /// These three template parts stay null until the first activation assigns them.
        /// </summary>
        internal ListBox ContextVariablesComboBox { get; private set; }
        internal Popup ContextVariablesComboBoxPopup { get; private set; }
        internal RaldeVoToggleButton OpenPopupBtn { get; private set; }

        /// <summary>
        /// Does nothing unless the current step is an ExecutableStep.
        /// </summary>
        public void UpdateCodeEditorWithHost(IRoslynHost host)
        {
            if (ViewModel!.Step is not VALVINOR.Logic.ExecutableStep executable)
                return;

            // The property name match is exact and case-sensitive.
            var isTimeoutProperty = ViewModel.StepPropertyValue.PropertyName == "Timeout";
            // The third argument is true only for a non-Timeout property of an ExecuteCSCode step.
            // For example, the Timeout property of an ExecuteCSCode step gets false, another
            // property of that step gets true, and any property of another activity gets false.
            var isExecuteCSharpCode = executable.ActivityType == typeof(VALVINOR.Core.Base.ExecuteCSCode);

            // Boost code editor performance by disabling parsing for some properties
            propertyValueEditor.Update(host, false, isExecuteCSharpCode && !isTimeoutProperty);
        }
    }
}
