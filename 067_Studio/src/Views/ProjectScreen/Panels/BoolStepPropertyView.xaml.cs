/*
 * Binds a boolean step property to two controls: a check box for the value and a script text
 * editor for its text form. The check box and the text stay in step because exact "true" or
 * "false" text sets the value. For input properties, a list in the editor's template offers
 * context variables whose type fits the property, and picking one writes its name as the text.
 * Every binding and subscription is made inside WhenActivated and disposed on deactivation.
 */
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Windows;
using System.Reactive.Linq;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Studio.ViewModels.ProjectScreen.Panels;
using ReactiveUI;
using UI;
using UI.Controls;

namespace Studio.Views.ProjectScreen.Panels
{
    [ViewContract("BoolStepPropertyView")]
    public partial class BoolStepPropertyView : ReactiveUserControl<StepPropertyValueEditorViewModel>
    {
        public BoolStepPropertyView()
        {
            InitializeComponent();

            this.WhenActivated(d =>
            {
                this.Bind(ViewModel, vm => vm.StepPropertyValue.Value, v => v.ValueCheckBox.IsChecked)
                    .DisposeWith(d);

                // The check box ignores clicks while IsBeingEdited is true, and the editor is
                // read-only in that same state.
                this.OneWayBind(ViewModel, vm => vm.IsBeingEdited, v => v.ValueCheckBox.IsHitTestVisible, value => !value)
                    .DisposeWith(d);

                this.OneWayBind(ViewModel, vm => vm.IsBeingEdited, v => v.PropertyValueEditor.IsReadOnly)
                    .DisposeWith(d);

                this.OneWayBind(ViewModel, vm => vm.IsBeingEdited, v => v.EditPropertyButton.IsBorderEnabled)
                    .DisposeWith(d);

                // Clicks reach the command only while the editor is read-only, which by the
                // binding above is whenever IsBeingEdited is true.
                PropertyValueEditor.Events().PreviewMouseLeftButtonDown
                    .Where(_ => PropertyValueEditor.IsReadOnly)
                    .Select(_ => System.Reactive.Unit.Default)
                    .InvokeCommand(this, v => v.ViewModel!.EditProperty)
                    .DisposeWith(d);

                // Only the exact text "true" or "false" changes Value, and the check box then
                // follows through the two-way binding. Any other text, such as a variable name,
                // leaves Value as it was.
                this.WhenAnyValue(v => v.ViewModel!.StepPropertyValue.ValueRepresentation)
                    .Subscribe(valueRepr =>
                    {
                        if (valueRepr is "true" or "false")
                        {
                            ViewModel!.StepPropertyValue.Value = valueRepr == "true";
                        }
                    })
                    .DisposeWith(d);
                
                // The text binding passes a 700 ms interval and the main-thread scheduler.
                this.Bind(ViewModel, vm => vm.StepPropertyValue.ValueRepresentation, v => v.PropertyValueEditor.Document.Text,
                        TimeSpan.FromMilliseconds(700), RxApp.MainThreadScheduler)
                    .DisposeWith(d);
                
                this.OneWayBind(ViewModel, vm => vm.ScriptContext, v => v.PropertyValueEditor.ScriptContext)
                    .DisposeWith(d);
                
                this.OneWayBind(ViewModel, vm => vm.ScriptDocument, v => v.PropertyValueEditor.ScriptDocument)
                    .DisposeWith(d);
                
                // Selects an empty range at offset 0, so the editor shows no selection after it
                // loses focus.
                PropertyValueEditor.Events().LostFocus.Subscribe(e =>
                {
                    ((ICSharpCode.AvalonEdit.TextEditor) e.Source).Select(0, 0);
                }).DisposeWith(d);

                // These template parts are fetched before the bindings below that read them.
                ContextVariablesComboBox = (System.Windows.Controls.ListBox) PropertyValueEditor
                    .FindTemplateElement("ContextVariablesComboBox");
                ContextVariablesComboBoxPopup = (Popup) PropertyValueEditor.FindTemplateElement("ContextVariablesComboBoxPopup");
                OpenPopupBtn = (RaldeVoToggleButton) PropertyValueEditor.FindTemplateElement("OpenPopupBtn");
                
                // False values of IsIn are dropped, so the list is only built for input
                // properties. Switch keeps just the newest inner query. For example, with a bool
                // property and variables b:bool and a:int, the list is ["b"] because bool is not
                // assignable from int. With no context, the list is empty.
                this.WhenAnyValue(v => v.ViewModel!.StepPropertyValue.Property.IsIn)
                    .Where(isIn => isIn)
                    .Select(_ => this.WhenAnyValue(v => v.ViewModel!.StepPropertyValue.Property, v => v.ViewModel!.ScriptContext,
                        (property, context) => context?
                            .Where(variable => property.Type.IsAssignableFrom(variable.Type))
                            .Select(variable => variable.Name)
                            .OrderBy(name => name)
                        ?? Enumerable.Empty<string>()
                        .OrderBy(static name => name)))
                    .Switch()
                    .BindTo(this, v => v.ContextVariablesComboBox.ItemsSource)
                    .DisposeWith(d);

                // Null selections are skipped, so clearing the selection does not wipe the text.
                this.WhenAnyValue(v => v.ContextVariablesComboBox.SelectedItem)
                    .WhereNotNull()
                    .BindTo(this, v => v.ViewModel!.StepPropertyValue.ValueRepresentation)
                    .DisposeWith(d);
                
                // Clearing the selection when the popup closes lets the same variable be picked
                // again next time.
                ContextVariablesComboBoxPopup.Events().Closed
                    .Select(_ => (string?) null)
                    .BindTo(this, v => v.ContextVariablesComboBox.SelectedItem)
                    .DisposeWith(d);
                
                OpenPopupBtn.Events().LostFocus.Subscribe(_ => { OpenPopupBtn.IsChecked = false; })
                    .DisposeWith(d);
                
                // The list is visible only while it has items.
                this.WhenAnyValue(v => v.ContextVariablesComboBox.HasItems).BindTo(this, v => v.ContextVariablesComboBox.Visibility)
                    .DisposeWith(d);

                this.BindCommand(ViewModel, vm => vm.EditProperty, v => v.EditPropertyButton)
                    .DisposeWith(d);
                
                // The edit button is shown only while EditProperty can execute.
                this.WhenAnyObservable(v => v.ViewModel!.EditProperty.CanExecute)
                    .BindTo(this, v => v.EditPropertyButton.Visibility)
                    .DisposeWith(d);

                this.BindShowEditorDialogInteraction()
                    .DisposeWith(d);
            });
        }

        internal System.Windows.Controls.ListBox ContextVariablesComboBox { get; private set; }
        internal Popup ContextVariablesComboBoxPopup { get; private set; }
        internal RaldeVoToggleButton OpenPopupBtn { get; private set; }
    }
}
