/*
 * Shows a step property's value in an embedded code editor and keeps it in step with its view
 * model. All wiring happens in the activation block. It decides whether the editor is read-only
 * and syncs the text both ways, with a delayed write-back. It passes script context, document and
 * value to the editor, offers a list of context variables that fit the property's type, and shows
 * error and warning icons. Every subscription is tied to the activation disposable, so it ends
 * when the view deactivates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using VALVINOR.Core.Attributes;
using VALVINOR.Engine;
using UI;
using UI.Controls;
using ReactiveUI;
using Studio.Project.Controls.Editors;
using Studio.ViewModels.ProjectScreen.Panels;

namespace Studio.Views.ProjectScreen.Panels.StepProperties.Properties.Item;

[PropertyDefaultView]
public partial class ExpressionStepListItemView
{
    public ExpressionStepListItemView()
    {
        InitializeComponent();

        // Runs once per view instance, before any activation binds to the editor.
        propertyValueEditor.Initialize();

        this.WhenActivated(d =>
        {
            // Seeds the editor with the current value text, or empty text when there is no value.
            propertyValueEditor.Text = ViewModel.StepPropertyValue?.ValueRepresentation ?? string.Empty;
            buttonList.StepPropertyViewModel = ViewModel;
            
            // Define IsReadOnly property against property visuals
            
            #region IsReadOnly
            
            var isVisualProviders = ViewModel.StepPropertyValue?.Property.IsVisualProviderEnabled == true &&
                                    ViewModel.StepPropertyValue?.Expression == null;
            // A property with visual providers or a code editor, and with no expression, is always
            // read-only. For example, IsCodeEditor true with Expression null gives read-only,
            // enabled and no tooltip, and none of the bindings in the else branch are made.
            var isCodeEditor = ViewModel.StepPropertyValue?.Property.IsCodeEditor == true &&
                               ViewModel.StepPropertyValue?.Expression == null;

            propertyValueEditor.CodeEditor.IsReadOnly = isVisualProviders || isCodeEditor;
            if (isVisualProviders || isCodeEditor)
            {
                propertyValueEditor.CodeEditor.IsEnabled = true;
                propertyValueEditor.CodeEditor.ToolTip = null;
            }
            else
            {
                // IsReadOnly follows IsBeingEdited, so the editor accepts no input while the value
                // is open in the full editor.
                this.OneWayBind(ViewModel, vm => vm.IsBeingEdited, 
                    v => v.propertyValueEditor.CodeEditor.IsReadOnly)
                    .DisposeWith(d);
                
                // A left click on a read-only editor goes to EditProperty, which runs only while the
                // value is not open in the full editor; a writable editor takes clicks normally.
                propertyValueEditor.Events().PreviewMouseLeftButtonDown
                    .Where(_ => propertyValueEditor.CodeEditor.IsReadOnly)
                    .Select(_ => Unit.Default)
                    .InvokeCommand(this, v => v.ViewModel!.EditProperty)
                    .DisposeWith(d);
            }
            
            #endregion
            
            #region syncing Text

            // Two-way sync between the view model's value text and the editor document. The
            // view-to-model side skips the initial document text and waits 700 ms of typing quiet
            // before writing the property as a change of the script document, so each keystroke
            // does not rewrite the property. While the editor document is closed, the
            // model-to-view side keeps the current document text instead of the incoming value.
            this.OneWayBind(ViewModel, 
                    vm => vm.StepPropertyValue.ValueRepresentation,
                    v => v.propertyValueEditor.Document.Text,
                    value => IsEditorDocumentClosed ? propertyValueEditor.Document.Text : value)
                .DisposeWith(d);
            // After the quiet period, a text equal to the last one sent is dropped. So is a text
            // equal to the current value, so a model-to-view update that sets the document text
            // does not echo back as a new change.
            this.WhenAnyValue(x => x.propertyValueEditor.Document.Text)
                .Skip(1)
                .Throttle(TimeSpan.FromMilliseconds(700), RxApp.MainThreadScheduler)
                .DistinctUntilChanged()
                .Where(text => text != ViewModel.StepPropertyValue.ValueRepresentation)
                .Subscribe(text => ViewModel.ScriptDocument.Change(() => ViewModel.StepPropertyValue.ValueRepresentation = text))
                .DisposeWith(d);
            
            // Hands the editor everything it needs to resolve and edit the value: the script
            // context, the script document and the step property value itself.
            this.OneWayBind(ViewModel, vm => vm.ScriptContext,
                    v => v.propertyValueEditor.ScriptContext)
                .DisposeWith(d);
            
            this.OneWayBind(ViewModel, vm => vm.ScriptDocument,
                    v => v.propertyValueEditor.ScriptDocument)
                .DisposeWith(d);
            
            this.OneWayBind(ViewModel, vm => vm.StepPropertyValue,
                    v => v.propertyValueEditor.EditableStepPropertyValue)
                .DisposeWith(d);
            
            // The expression's text as the editor's tooltip, read again whenever the expression changes.
            this.WhenAnyValue(v => v.ViewModel.StepPropertyValue.Expression)
                .Select(_ => ViewModel.StepPropertyValue.GetExpressionDisplayValue)
                .BindTo(this, v => v.propertyValueEditor.ToolTip)
                .DisposeWith(d);
            
            #endregion
            
            // This disposable ends when the host panel's Step changes after its current value,
            // since Skip(1) passes over the value present at activation. With no host panel, it
            // ends when the view deactivates.
            var hostBindingDisposable = new CompositeDisposable();
            var hostViewModel = this.FindVisualAncestor<StepPropertiesPanelView>()?.ViewModel;
            if (hostViewModel != null)
            {
                hostViewModel.WhenAnyValue(vm => vm.Step)
                    .Skip(1)
                    .Subscribe(_ => hostBindingDisposable.Dispose())
                    .DisposeWith(d);
            }
            else
            {
                hostBindingDisposable.DisposeWith(d);
            }
            
            // Losing focus collapses the selection to the start of the text. The pooling variant
            // is matched first and selects in its inner CodeEditor; any other event source is
            // ignored.
            propertyValueEditor.Events().LostFocus
                .Subscribe(e =>
                {
                    switch (e.Source)
                    {
                        case CodeEditorNewPooling codeEditorNew:
                            codeEditorNew.CodeEditor.Select(0, 0);
                            break;
                        case CodeEditorNew codeEditorNew:
                            codeEditorNew.Select(0, 0);
                            break;
                    }
                })
                .DisposeWith(d);

            // Get the visual elements from the control
            ContextVariablesComboBox = (ListBox)CodeEditor.FindTemplateElement("ContextVariablesComboBox");
            // These template parts are looked up by name on each activation, and the casts expect
            // exactly these types.
            ContextVariablesComboBoxPopup =
                (Popup)CodeEditor.FindTemplateElement("ContextVariablesComboBoxPopup");
            OpenPopupBtn = (RaldeVoToggleButton)CodeEditor.FindTemplateElement("OpenPopupBtn");

            // Bind the elements to the view model
            this.WhenAnyValue(v => v.ViewModel.StepPropertyValue.Property.IsIn).Select(_ =>
                    this.WhenAnyValue(v => v.ViewModel.StepPropertyValue.Property, v => v.ViewModel.ScriptContext,
                        (property, context) => ((IEnumerable<ContextVariable>)context ?? Enumerable.Empty<ContextVariable>())
                            .Where(variable => property.Type.IsAssignableFrom(variable.Type))
                            .Select(variable => variable.Name)
                            .OrderBy(name => name))
                )
                .Switch()
                .BindTo(this, v => v.ContextVariablesComboBox.ItemsSource)
                .DisposeWith(d);
            
            // The list above holds the names, sorted, of context variables whose type is
            // assignable to the property's type. It is empty when ScriptContext is null and is
            // rebuilt when IsIn, the property or the context changes. Picking an entry writes its
            // name as the value. Null selections are skipped, so clearing the selection leaves the
            // value as it is.
            this.WhenAnyValue(v => v.ContextVariablesComboBox.SelectedItem)
                .WhereNotNull()
                .BindTo(this, v => v.ViewModel.StepPropertyValue.ValueRepresentation)
                .DisposeWith(d);
            
            // Closing the popup clears the selection, so picking the same variable again yields a
            // fresh non-null selection and writes the value again.
            ContextVariablesComboBoxPopup.Events().Closed
                .Select(_ => (object)null)
                .BindTo(this, v => v.ContextVariablesComboBox.SelectedItem)
                .DisposeWith(d);
            
            // The toggle that opens the popup is unchecked whenever it loses focus.
            OpenPopupBtn.Events().LostFocus
                .Subscribe(_ => OpenPopupBtn.IsChecked = false)
                .DisposeWith(d);
            
            // The variable list is visible only while it has items, so it stays hidden when no
            // variable fits the property.
            this.WhenAnyValue(v => v.ContextVariablesComboBox.HasItems)
                .BindTo(this, v => v.ContextVariablesComboBox.Visibility)
                .DisposeWith(d);
            
            // Moved to the dispatcher before touching the icons, since WPF elements may only be
            // changed on the thread that owns them.
            this.WhenAnyValue(v => v.ViewModel.StepPropertyValue.HaveErrors)
                .ObserveOnDispatcher()
                .BindTo(this, v => v.PropertyErrorIcon.Visibility)
                .DisposeWith(d);
            this.WhenAnyValue(v => v.ViewModel.StepPropertyValue.ErrorString)
                .ObserveOnDispatcher()
                .BindTo(this, v => v.PropertyErrorIcon.ToolTip)
                .DisposeWith(d);

            // Same pattern as the error icon: visibility follows HasWarnings and the tooltip shows
            // WarningsString.
            this.WhenAnyValue(v => v.ViewModel.StepPropertyValue.HasWarnings)
                .ObserveOnDispatcher()
                .BindTo(this, v => v.propertyWarningIcon.Visibility)
                .DisposeWith(d);
            this.WhenAnyValue(v => v.ViewModel.StepPropertyValue.WarningsString)
                .ObserveOnDispatcher()
                .BindTo(this, v => v.propertyWarningIcon.ToolTip)
                .DisposeWith(d);
        });
    }

    /// <summary>
    /// Read by the model-to-view text converter: while this is true, incoming values leave the
    /// document text unchanged.
    /// </summary>
    public bool IsEditorDocumentClosed => propertyValueEditor.IsDocumentClosed;
    
    /// <summary>
    /// Shortcut to the inner editor, whose template supplies the context variable parts.
    /// </summary>
    public CodeEditorNew CodeEditor => propertyValueEditor.CodeEditor;

    /// <summary>
    /// Assigned on every activation from the editor's template; null before the first activation.
    /// </summary>
    internal ListBox ContextVariablesComboBox { get; private set; }

    internal Popup ContextVariablesComboBoxPopup { get; private set; }

    internal RaldeVoToggleButton OpenPopupBtn { get; private set; }
}
