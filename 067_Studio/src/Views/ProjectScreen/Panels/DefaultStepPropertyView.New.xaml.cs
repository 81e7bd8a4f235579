/*
 * Edits one step property value in a WPF code editor, keeping the editor text and the view model's
 * value representation in sync in both directions, with edits written back only after typing
 * pauses. It also fills a type-filtered list of context variables and shows error and warning
 * icons. Buttons for image, UI element, file, directory and date selection are wired to view model
 * commands and interactions. Every binding is made in SetupBindings when the view activates and is
 * disposed together on deactivation, and the last disposal closes the editor's document in the
 * host provider.
 */
using System;
using System.Linq;
using VALVINOR.Core;
using VALVINOR.Core.Base;
using Studio.ViewModels.ProjectScreen.Panels;
using System.Reactive.Linq;
using VALVINOR.Core.Extensions;
using System.Reactive.Disposables;
using VALVINOR.Logic;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using VALVINOR.Engine;
using OneOf;
using Studio.Assistive;
using Studio.Settings;
using Splat;
using VALVINOR.Extensions;
using Studio.Project.Controls.Editors;
using Studio.Views.Extensions;
using EVVIVIO.FeatureFlags;
using ICSharpCode.AvalonEdit;
using System.Data;
using System.IO;
using System.Reactive;
using System.Reactive.Subjects;
using System.Runtime.CompilerServices;
using System.Windows;
using CodeContractor;
using CodeContractor.FeatureManagement;
using Microsoft.Win32;
using ReactiveUI;
using UI;
using UI.Controls;
using UI.Contracts.Controls.Editors;
using Xceed.Wpf.Toolkit;
using Xceed.Wpf.Toolkit.Primitives;
using CodeEditor = Studio.Project.Controls.Editors.CodeEditorNew;

namespace Studio.Views.ProjectScreen.Panels;

[Feature(Features.UseAvalonEditCodeEditor, true)]
[ViewContract("DefaultStepPropertyViewNew")]
#nullable disable
public partial class DefaultStepPropertyViewNew : ReactiveUserControl<StepPropertyValueEditorViewModel>,
    IViewForCodeEditorWithHost
{
    public DefaultStepPropertyViewNew()
    {
        InitializeComponent();
        HostProvider = Locator.Current.GetRequiredService<IRoslynPadHostProvider>();
        
        // SetupBindings reads ViewModel and the editor template directly, so it runs on activation
        // rather than in the constructor, and everything added to d is released when the view
        // deactivates.
        this.WhenActivated(SetupBindings);
    }
    private void SetupBindings(CompositeDisposable d)
    {
        // Seeds the editor immediately, because the editor-to-view-model path below skips the
        // first text value; a null property value shows as an empty string.
        propertyValueEditor.Text = ViewModel.StepPropertyValue?.ValueRepresentation ?? string.Empty;
        // Two-way binding with a custom update signal: Skip(1) drops the initial text, the 700 ms
        // throttle waits for a typing pause, and DistinctUntilChanged drops repeats, so typing
        // "a", "ab", "abc" within 700 ms writes only "abc". In the view-model-to-editor direction,
        // once the document is closed the editor keeps its own text instead of taking the incoming
        // value.
        this.Bind(ViewModel, vm => vm.StepPropertyValue.ValueRepresentation, v => v.propertyValueEditor.Document.Text,
                this.WhenAnyValue(x => x.propertyValueEditor.Document.Text)
                    .Skip(1)
                    .Throttle(TimeSpan.FromMilliseconds(700), RxApp.MainThreadScheduler)
                    .DistinctUntilChanged(), value => IsEditorDocumentClosed ? propertyValueEditor.Document.Text : value,
                value => value)
            .DisposeWith(d);
        this.OneWayBind(ViewModel, vm => vm.ScriptContext, v => v.propertyValueEditor.ScriptContext)
            .DisposeWith(d);
        this.OneWayBind(ViewModel, vm => vm.ScriptDocument, v => v.propertyValueEditor.ScriptDocument)
            .DisposeWith(d);
        this.OneWayBind(ViewModel, vm => vm.StepPropertyValue, v => v.propertyValueEditor.EditableStepPropertyValue)
            .DisposeWith(d);
        var hostBindingDisposable   = new CompositeDisposable();
        // Resolves to null when there is no enclosing StepPropertiesPanelView or it has no view
        // model; otherwise every Step change after the current one disposes hostBindingDisposable.
        var stepSubscription = this.FindVisualAncestor<StepPropertiesPanelView>()?.ViewModel?
            .WhenAnyValue(vm => vm.Step)
            .Skip(1)
            .Subscribe(_ => { hostBindingDisposable.Dispose(); })
            .DisposeWith(d);
        // Without the ancestor subscription, hostBindingDisposable is tied to the activation
        // lifetime instead, so it is still disposed on deactivation.
        if (stepSubscription is null) hostBindingDisposable.DisposeWith(d);
        this.BindCodeEditorUpdateOnHostProviderNotification()
            .DisposeWith(d);
        this.BindCodeEditorUpdateOnFocus()
            .DisposeWith(d);
        
        // Collapses the selection to the start when focus leaves, for either editor type; focus
        // loss from any other source is ignored.
        propertyValueEditor.Events().LostFocus.Subscribe(e =>
        {
            switch (e.Source)
            {
                case CodeEditorNewPooling codeEditor:
                    codeEditor.CodeEditor.Select(0, 0);
                    break;
                case CodeEditor codeEditor:
                    codeEditor.Select(0, 0);
                    break;
            }
        })
            .DisposeWith(d);
        
        // The editor is read-only while IsBeingEdited is true, and the negated bindings below
        // disable the picker controls under the same condition.
        this.OneWayBind(ViewModel, vm => vm.IsBeingEdited, v => v.propertyValueEditor.IsReadOnly)
            .DisposeWith(d);
        this.OneWayBind(ViewModel, vm => vm.IsBeingEdited, v => v.EditPropertyButton.IsBorderEnabled)
            .DisposeWith(d);
        this.OneWayBind(ViewModel, vm => vm.IsBeingEdited, v => v.SelectImageButton.IsEnabled, value => !value)
            .DisposeWith(d);
        this.OneWayBind(ViewModel, vm => vm.IsBeingEdited, v => v.SelectFileOrDirectoryButton.IsEnabled, value => !value)
            .DisposeWith(d);
        this.OneWayBind(ViewModel, vm => vm.IsBeingEdited, v => v.SelectDateTimeButton.IsEnabled, value => !value)
            .DisposeWith(d);
        this.OneWayBind(ViewModel, vm => vm.IsBeingEdited, v => v.SelectDateTimeCalendar.IsEnabled, value => !value)
            .DisposeWith(d);
        
        // PreviewMouseLeftButtonDown fires before the editor handles the click, so a click on a
        // read-only editor invokes EditProperty, which runs only when the command can execute.
        this.propertyValueEditor
            .Events()
            .PreviewMouseLeftButtonDown
            .Where(_ => this.propertyValueEditor.IsReadOnly)
            .Select(_ => Unit.Default)
            .InvokeCommand(this, v => v.ViewModel.EditProperty)
            .DisposeWith(d);

        // Template parts are looked up by name, and the hard casts require each part to have
        // exactly these types.
        ContextVariablesComboBox = (ListBox) this.CodeEditor.FindTemplateElement("ContextVariablesComboBox");
        ContextVariablesComboBoxPopup = (Popup) this.CodeEditor.FindTemplateElement("ContextVariablesComboBoxPopup");
        OpenPopupBtn = (RaldeVoToggleButton) this.CodeEditor.FindTemplateElement("OpenPopupBtn");

        // Each IsIn change builds a fresh inner stream of property and context, and Switch follows
        // only the newest. Variables whose type the property type accepts are listed by name in
        // sorted order: with an object property, count:int and name:string both appear, while a
        // string property shows only "name". A null context yields an empty list.
        this.WhenAnyValue(v => v.ViewModel.StepPropertyValue.Property.IsIn)
            .Select(_ => 
                this.WhenAnyValue(
                        v => v.ViewModel.StepPropertyValue.Property,
                        v => v.ViewModel.ScriptContext,
                        (property, context) 
                            => (context ?? Enumerable.Empty<ContextVariable>())
                                .Where(variable => property.Type.IsAssignableFrom(variable.Type))
                                .Select(variable => variable.Name)
                                .OrderBy(name => name)
                    )
            )
            .Switch()
            .ObserveOnDispatcher()
            .BindTo(this, v => v.ContextVariablesComboBox.ItemsSource)
            .DisposeWith(d);

        // Choosing a variable writes its name as the property's value representation; WhereNotNull
        // keeps a cleared selection from writing anything.
        this.WhenAnyValue(v => v.ContextVariablesComboBox.SelectedItem)
            .WhereNotNull()
            .BindTo(this, v => v.ViewModel.StepPropertyValue.ValueRepresentation)
            .DisposeWith(d);

        // Resetting the selection when the popup closes lets the same variable be picked again,
        // since WhenAnyValue only reacts to changes.
        ContextVariablesComboBoxPopup.Events().Closed
            .Select(_ => (object?) null)
            .BindTo(this, v => v.ContextVariablesComboBox.SelectedItem)
            .DisposeWith(d);

        OpenPopupBtn.Events().LostFocus
            .Subscribe(_ => OpenPopupBtn.IsChecked = false)
            .DisposeWith(d);
        
        // A list with no matching variables is hidden through the boolean-to-visibility binding
        // conversion.
        this.WhenAnyValue(v => v.ContextVariablesComboBox.HasItems)
            .BindTo(this, v => v.ContextVariablesComboBox.Visibility)
            .DisposeWith(d);

        // Marshalled to the dispatcher before touching the icon, so property updates from other
        // threads stay safe for the UI.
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
        
        // The button's visibility follows the command's CanExecute below, so it shows only for
        // properties the command accepts.
        this.BindCommand(ViewModel, vm => vm.EditProperty, v => v.EditPropertyButton)
            .DisposeWith(d);
        
        // Set Button Visibility
        this.WhenAnyObservable(v
            => v.ViewModel.EditProperty.CanExecute)
            .BindTo(this, v => v.EditPropertyButton.Visibility)
            .DisposeWith(d);
        this.BindShowEditorDialogInteraction()
            .DisposeWith(d);
        this.BindCommand(ViewModel, vm => vm.SelectUiOrWebElement, v => v.SelectUiOrWebElementButton)
            .DisposeWith(d);
        this.WhenAnyObservable(v 
            => v.ViewModel.SelectUiOrWebElement.CanExecute)
            .BindTo(this, v => v.SelectUiOrWebElementButton.Visibility)
            .DisposeWith(d);

        this.BindShowElementSelectorInteraction()
            .DisposeWith(d);
        this.BindShowElementSelectorErrorInteraction()
            .DisposeWith(d);
        
        this.BindCommand(ViewModel, vm => vm.SelectImage, v => v.SelectImageButton)
            .DisposeWith(d);
        
        this.WhenAnyObservable(v 
            => v.ViewModel.SelectImage.CanExecute)
            .BindTo(this, v => v.SelectImageButton.Visibility)
            .DisposeWith(d);
        this.BindShowScreenRegionSelectorInteraction()
            .DisposeWith(d);
        
        // One button serves both commands and is shown when either can execute; clicking it opens
        // its context menu, whose items run the file and directory commands.
        this.WhenAnyObservable(
                v => v.ViewModel.SelectFilePath.CanExecute,
                v => v.ViewModel.SelectDirectoryPath.CanExecute, 
                (canSelectFile, canSelectDirectory)
                    => canSelectFile || canSelectDirectory)
            .BindTo(this, v => v.SelectFileOrDirectoryButton.Visibility)
            .DisposeWith(d);

        this.SelectFileOrDirectoryButton.Events().Click.Select(_ => true)
            .BindTo(this, v => v.SelectFileOrDirectoryButton.ContextMenu.IsOpen)
            .DisposeWith(d);
        
        this.BindCommand(ViewModel, vm => vm.SelectFilePath, v => v.SelectFilePathMenuItem)
            .DisposeWith(d);
        this.BindShowFileDialogInteraction()
            .DisposeWith(d);
        
        this.BindCommand(ViewModel, vm => vm.SelectDirectoryPath, v => v.SelectDirectoryPathMenuItem)
            .DisposeWith(d);
        this.BindShowDirectoryDialogInteraction()
            .DisposeWith(d);
        
        this.BindCommand(ViewModel, vm => vm.SelectDateTime, v => v.SelectDateTimeButton)
            .DisposeWith(d);
        
        // Visibility also counts IsExecuting, because the command cannot execute while running,
        // and without it the button would vanish while the picker is open.
        this.WhenAnyObservable(v 
                    => v.ViewModel.SelectDateTime.CanExecute,
                v => v.ViewModel.SelectDateTime.IsExecuting,
                (canExecute, isExecuting)
                    => canExecute || isExecuting)
            .BindTo(this, v => v.SelectDateTimeButton.Visibility)
            .DisposeWith(d);

        
        // Any value that is not a DateTime clears the picker instead of failing the conversion.
        this.OneWayBind(ViewModel, vm => vm.StepPropertyValue.Value, v => v.SelectDateTimeCalendar.Value,
                value => value is DateTime dateTime ? (DateTime?) dateTime : default)
            .DisposeWith(d);
       
        this.BindInteraction(ViewModel, vm => vm.ShowDateTimePicker, context => Observable.StartAsync(async () =>
        {
            var picker = SelectDateTimeCalendar;
            // Both null and DateTime.MinValue count as empty, and the picker then opens at the
            // current time.
            if (picker.Value.GetValueOrDefault() == default) picker.Value = DateTime.Now;
            picker.IsOpen = true;
            // WhenAnyValue first emits the current true, so FirstAsync completes only when the
            // picker later closes.
            await picker.WhenAnyValue(c => c.IsOpen)
                .FirstAsync(isOpen => !isOpen)
                .GetAwaiter();
            // The picker's Value is used rather than its text, so an empty picker yields the
            // default value instead of failing the interaction.
            var date = picker.Value.GetValueOrDefault();
            context.SetOutput(date);
        }, RxApp.MainThreadScheduler)).DisposeWith(d);
        

        
        // The settings event handler is attached only while active and runs on the main thread;
        // the font scale is assigned only when it differs, avoiding needless editor updates.
        Observable.FromEventPattern(
                handler => ApplicationSettings.Default.SettingsUpdated += handler,
                handler => ApplicationSettings.Default.SettingsUpdated -= handler)
            .ObserveOn(RxApp.MainThreadScheduler)
            .Subscribe(_ =>
            {
                if (propertyValueEditor.FontScale != ApplicationSettings.Default.CodeEditorFontScale)
                {
                    propertyValueEditor.FontScale = ApplicationSettings.Default.CodeEditorFontScale;
                }
            })
            .DisposeWith(d);
        
        
        
        // Runs on deactivation; the flag is set first so that, through the converter above, any
        // late view model update leaves the editor text alone, then the editor's document is
        // closed in the host provider.
        Disposable.Create(() =>
        {
            propertyValueEditor.IsDocumentClosed = true;
            HostProvider.CloseDocument(propertyValueEditor.DocumentId);
        })
            .DisposeWith(d);
    }

    /// <summary>
    /// Read by the view-model-to-editor converter in SetupBindings.
    /// </summary>
    public bool IsEditorDocumentClosed => propertyValueEditor.IsDocumentClosed;

    public CodeEditor CodeEditor => propertyValueEditor.CodeEditor;

    public IRoslynPadHostProvider HostProvider { get; }

    internal ListBox ContextVariablesComboBox { get; private set; }
    internal Popup ContextVariablesComboBoxPopup { get; private set; }

    internal RaldeVoToggleButton OpenPopupBtn { get; private set; }

    public void UpdateCodeEditorWithHost(RoslynPad.Roslyn.IRoslynHost host)
    {
        // Only executable steps refresh the editor; every other step type returns without changes.
        if (ViewModel.Step is not ExecutableStep executableStep) return;
        
        var isTimeoutProperty = ViewModel.StepPropertyValue.PropertyName == "Timeout";
        var shouldRenderId = executableStep.ActivityType == typeof(ExecuteCSCode);
        // The second argument is true only for an ExecuteCSCode step whose property is not named
        // "Timeout"; for its "Timeout" property, or for any other activity, it is false.
        propertyValueEditor.Update(false, shouldRenderId && !isTimeoutProperty);
    }
} 
