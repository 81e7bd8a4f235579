/*
 * Edits a boolean step property in two ways: a checkbox bound to the value, and a formula editor
 * bound to its text form, with a popup list of context variables whose types fit the property. All
 * wiring happens inside WhenActivated, so every binding and subscription is disposed together when
 * the view deactivates. Text that is exactly "true" or "false" is copied back into the checkbox
 * value, and picking a variable writes its name into the text.
 */
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using ReactiveUI;
using Studio.ViewModels.ProjectScreen.Panels;
using Studio.Views.ProjectScreen.Panels.StepProperties.ValueRepresentationEditors;
using System.Reactive;
 using VALVINOR.Core;
using VALVINOR.Engine;
using VALVINOR.Core.Attributes;
using VALVINOR.Engine.Extensions;
using ICSharpCode.AvalonEdit;
using RoslynPad.Editor;
using RoslynPad.Editor.Windows;
using RoslynPad.Roslyn;
using Studio.ViewModels.ProjectScreen;
using Studio.Views.ProjectScreen.Panels.FormulaEditorView.FormulaEditor;
using UI;
using UI.Controls;

namespace Studio.Views.ProjectScreen.Panels.StepProperties.Properties.Item {
 [PropertyView(nameof(Boolean))] 
  public partial class BoolStepListItemView : ReactiveUserControl<StepPropertyValueEditorViewModel> {
   /// <summary>
   /// These three template parts are assigned only inside WhenActivated, so they are null before
   /// the first activation.
   /// </summary>
   internal ListBox ContextVariablesComboBox { get; private set; }
   internal Popup ContextVariablesComboBoxPopup { get; private set; }
   internal RaldeVoToggleButton OpenPopupBtn { get; private set; }
    public BoolStepListItemView() {
      InitializeComponent();

      this.WhenActivated((CompositeDisposable d) => {
        this.Bind(ViewModel, vm => vm.StepPropertyValue.Value, v => v.ValueCheckBox.IsChecked)
         .DisposeWith(d);

        // While IsBeingEdited is true, the checkbox ignores hit tests, and the code editor's
        // IsReadOnly follows the same flag directly.
        this.OneWayBind(ViewModel, vm => vm.IsBeingEdited, v => v.ValueCheckBox.IsHitTestVisible, value => !value).DisposeWith(d);
        this.OneWayBind(ViewModel, vm => vm.IsBeingEdited, v => v.PropertyValueEditor.CodeEditor.IsReadOnly).DisposeWith(d);
        this.OneWayBind(ViewModel, vm => vm.IsBeingEdited, v => v.EditPropertyButton.IsBorderEnabled).DisposeWith(d);

        // Clicks on the editor run EditProperty only while its code editor is read-only.
        this.PropertyValueEditor.Events().PreviewMouseLeftButtonDown
          .Where(_ => PropertyValueEditor.CodeEditor.IsReadOnly)
          .Select(_ => Unit.Default)
          .InvokeCommand(this, v => v.ViewModel.EditProperty)
          .DisposeWith(d);

        this.WhenAnyValue(v => v.ViewModel.StepPropertyValue.ValueRepresentation)
          .Subscribe(valueRepr => {
              // Only these exact lowercase literals change Value. For example, "True" or a
              // variable name leaves the checkbox as it was.
              if (valueRepr == "true" || valueRepr == "false") ViewModel.StepPropertyValue.Value = valueRepr == "true";
          })
          .DisposeWith(d);
        
        this.Bind(ViewModel, vm => vm.StepPropertyValue.ValueRepresentation, v => v.PropertyValueEditor.Document.Text, TimeSpan.FromMilliseconds(700), RxApp.MainThreadScheduler).DisposeWith(d);
        this.OneWayBind(ViewModel, vm => vm.ScriptContext, v => v.PropertyValueEditor.ScriptContext).DisposeWith(d);
        this.OneWayBind(ViewModel, vm => vm.ScriptDocument, v => v.PropertyValueEditor.ScriptDocument).DisposeWith(d);
          
        // Clearing the selection on focus loss keeps a stale highlight from showing in the
        // inactive editor.
        this.PropertyValueEditor.CodeEditor.Events().LostFocus.Subscribe(_ => this.PropertyValueEditor.CodeEditor.Select(0, 0)).DisposeWith(d);
        
        // These lookups read the editor's applied template, and the casts throw if an element has
        // another type.
        ContextVariablesComboBox = (ListBox)this.PropertyValueEditor.CodeEditor.FindTemplateElement("ContextVariablesComboBox");
        ContextVariablesComboBoxPopup = (Popup)this.PropertyValueEditor.CodeEditor.FindTemplateElement("ContextVariablesComboBoxPopup");
        OpenPopupBtn = (RaldeVoToggleButton)this.PropertyValueEditor.CodeEditor.FindTemplateElement("OpenPopupBtn");
        
        
        // The list is built only for properties whose IsIn is true. Switch drops the previous
        // inner query each time IsIn turns true again. For example, with a Boolean property and
        // variables a:bool and b:int, the list is ["a"]; a null ScriptContext gives an empty list.
        this.WhenAnyValue(v => v.ViewModel.StepPropertyValue.Property.IsIn)
          .Where(isIn => isIn)
          .Select(_ => this.WhenAnyValue(v => v.ViewModel.StepPropertyValue.Property, v => v.ViewModel.ScriptContext, 
              (property, context) => (context ?? Enumerable.Empty<ContextVariable>()).Where(variable => property.Type.IsAssignableFrom(variable.Type)).Select(variable => variable.Name).OrderBy(name => name)))
          .Switch()
          .BindTo(this, v => v.ContextVariablesComboBox.ItemsSource)
          .DisposeWith(d);
        
        // A picked name becomes the formula text, and null selections are skipped.
        this.WhenAnyValue(v => v.ContextVariablesComboBox.SelectedItem)
          .WhereNotNull()
          .BindTo(this, v => v.ViewModel.StepPropertyValue.ValueRepresentation)
          .DisposeWith(d);
        
        // Clearing the selection when the popup closes lets the same name be picked again, since
        // WhenAnyValue fires only on a change.
        ContextVariablesComboBoxPopup.Events().Closed.Select(_ => (object)null).BindTo(this, v => v.ContextVariablesComboBox.SelectedItem).DisposeWith(d);
        OpenPopupBtn.Events().LostFocus.Subscribe(_ => OpenPopupBtn.IsChecked = false).DisposeWith(d);
        
        
        // An empty list yields false, which the bool-to-Visibility binding turns into a hidden
        // list.
        this.WhenAnyValue(v => v.ContextVariablesComboBox.HasItems)
          .BindTo(this, v => v.ContextVariablesComboBox.Visibility)
          .DisposeWith(d);
          
        this.BindCommand(ViewModel, vm => vm.EditProperty, v => v.EditPropertyButton)
          .DisposeWith(d);
          
        // The edit button is shown only while EditProperty can execute.
        this.WhenAnyObservable(v => v.ViewModel.EditProperty.CanExecute)
          .BindTo(this, v => v.EditPropertyButton.Visibility)
          .DisposeWith(d);

      });
    }
  }
}
