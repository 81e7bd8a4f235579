/*
 * Shows an editor for one step property value, either as an expression or as code, and keeps its
 * text, mode, script context and labels in sync with a ReactiveUI view model. Every binding and
 * subscription is created inside WhenActivated and disposed with the activation, and the same
 * disposal closes the editor's Roslyn document through the host provider. Typed text reaches the
 * view model after a throttle, while a variable double-click and Ctrl+Enter write the live editor
 * text straight to the view model. UpdateCodeEditorWithHost refreshes the editor against a Roslyn
 * host, with options chosen from the step type and the edited property.
 */
using VALVINOR.Logic;

using ICSharpCode.AvalonEdit;

using ReactiveUI;

using RoslynPad.Roslyn;

using Splat;
using VALVINOR.Extensions;

using Studio.Assistive;
using Studio.Assistive.Variables.Items.Impl;
using Studio.Project.Controls;
using Studio.Project.Controls.Editors;
using Studio.ViewModels.Editors;
using Studio.Views.Extensions;

using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Disposables;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Studio.Views.Editors
{
    /// <summary>
    /// Логика взаимодействия для ExpressionPropertyEditorView.xaml
    /// Interaction of logic for ExpressionPropertyEditorView.xaml
    /// </summary>
    public partial class ExpressionPropertyEditorView :
        ReactiveUserControl<ExpressionPropertyEditorViewModel>,
        IViewForCodeEditorWithHost
    {
        /// <summary>
        /// When true, the text binding's view-model-to-view converter returns the editor's current
        /// text instead of the view model value.
        /// </summary>
        public bool IsEditorDocumentClosed => codeEditor.IsDocumentClosed;

        /// <summary>
        /// Set once in the constructor and used in the activation disposal to close the editor's
        /// document by its id.
        /// </summary>
        public IRoslynPadHostProvider HostProvider { get; }

        public CodeEditorNew CodeEditor => codeEditor;

        public ExpressionPropertyEditorView()
        {
            InitializeComponent();
            // Resolved before activation so the disposal block below can always reach it.
            HostProvider = Locator.Current.GetRequiredService<IRoslynPadHostProvider>();

            // Each binding is tied to this activation's disposable, so reactivating the view does
            // not stack duplicate subscriptions.
            this.WhenActivated(disposable =>
            {
                // Инициализация значений по-умолчанию
                // Initializing values by default
                this.OneWayBind(ViewModel,
                    vm => vm.CanSwitchToCodeEditor,
                    v => v.CodeEditorTogglePanel.Visibility)
                    .DisposeWith(disposable);

                // The two radio buttons mirror IsEditingCode in opposite directions, so exactly
                // one of them shows as checked.
                this.OneWayBind(ViewModel,
                     vm => vm.IsEditingCode,
                     v => v.CodeEditorRadioButton.IsChecked)
                     .DisposeWith(disposable);

                // Inverts the flag: IsEditingCode false checks the expression button.
                this.OneWayBind(ViewModel,
                    vm => vm.IsEditingCode,
                    v => v.ExpressionEditorRadioButton.IsChecked,
                    isEditingCode => !isEditingCode)
                    .DisposeWith(disposable);

                // Switch to code editor mode
                this.CodeEditorRadioButton
                    .Events()
                    .Click
                    .Select(_ => true)
                    .BindTo(this, v => v.ViewModel.IsEditingCode)
                    .DisposeWith(disposable);

                // Switch to expression editor mode
                this.ExpressionEditorRadioButton
                    .Events()
                    .Click
                    .Select(_ => false)
                    .BindTo(this, v => v.ViewModel.IsEditingCode)
                    .DisposeWith(disposable);

                // Both mode-switch messages are shown as message boxes by the handlers below.
                this.BindInteraction(ViewModel, vm => vm.ShowCodeEditorMessage,
                    ShowCodeEditorMessageHandler)
                    .DisposeWith(disposable);
                this.BindInteraction(ViewModel, vm => vm.ShowExpressionEditorMessage,
                    ShowExpressionEditorMessageHandler)
                    .DisposeWith(disposable);

                // Updating input changes
                this.Bind(ViewModel,
                    vm => vm.Expression,
                    v => v.codeEditor.Document.Text,
                    // it is necessary to skip the first call, because during
                    // initialization the input data is equal to the empty string,
                    // and after that they are already loaded into the view
                    this.WhenAnyValue(x => x.codeEditor.Document.Text)
                        .Skip(1)
                        .Throttle(TimeSpan.FromMilliseconds(700), RxApp.MainThreadScheduler)
                        .DistinctUntilChanged(),
                    value => IsEditorDocumentClosed
                        ? codeEditor.Document.Text
                        : value,
                    value => value)
                    .DisposeWith(disposable);

                // The editor gets the script document and context one-way, so changes flow from
                // the view model to the editor only.
                this.OneWayBind(ViewModel,
                    vm => vm.ScriptDocument,
                    v => v.codeEditor.ScriptDocument)
                    .DisposeWith(disposable);
                this.OneWayBind(ViewModel,
                    vm => vm.ScriptContext,
                    v => v.codeEditor.ScriptContext)
                    .DisposeWith(disposable);
                this.OneWayBind(ViewModel,
                    vm => vm.StepPropertyValue,
                    v => v.codeEditor.EditableStepPropertyValue)
                    .DisposeWith(disposable);

                // Word wrap toggle
                this.WhenAnyValue(v => v.EnableWordWrapCheckBox.IsChecked)
                    .BindTo(this, v => v.codeEditor.WordWrap)
                    .DisposeWith(disposable);

                // Displaying code according to the selected tab
                this.BindCodeEditorUpdateOnHostProviderNotification()
                    .DisposeWith(disposable);

                // Refreshes the editor when it gains focus, in addition to host provider
                // notifications.
                this.BindCodeEditorUpdateOnFocus()
                    .DisposeWith(disposable);

                // Bind ScriptContext for VariablesControl
                this.OneWayBind(ViewModel, vm => vm.ScriptContext, v => v.VariablesControl.Context)
                    .DisposeWith(disposable);

                // Fill in the data from the view model
                this.OneWayBind(ViewModel,
                    vm => vm.StepPropertyValue.Property.ScreenName,
                    v => v.PropertyScreenNameLabel.Content)
                    .DisposeWith(disposable);
                // The type and description labels read nested properties of
                // StepPropertyValue.Property.
                this.OneWayBind(ViewModel,
                    vm => vm.StepPropertyValue.Property.TypeRepresentation,
                    v => v.PropertyTypeLabel.Content)
                    .DisposeWith(disposable);
                // Uses Text rather than Content, so the description goes to a text element.
                this.OneWayBind(ViewModel,
                    vm => vm.StepPropertyValue.Property.Description,
                    v => v.PropertyDescriptionLabel.Text)
                    .DisposeWith(disposable);

                // Disposal removes the handler from OnItemDoubleClick, so the control does not
                // keep the view subscribed after deactivation.
                Observable.FromEventPattern<RoutedEventHandler, RoutedEventArgs>(
                    handler => VariablesControl.OnItemDoubleClick += handler,
                    handler => VariablesControl.OnItemDoubleClick -= handler)
                    .Subscribe(pattern =>
                    {
                        // Double-clicks on anything other than a VariableElement, or on one with a
                        // blank SettableValue, do nothing; for example, text "a + " with the caret
                        // at 4 and value "x" becomes "a + x".
                        if (pattern.EventArgs.OriginalSource is VariableElement element &&
                            !string.IsNullOrWhiteSpace(element.SettableValue))
                        {
                            // Inserts at the editor's caret offset into the live editor text,
                            // so edits still inside the 700 ms throttle window are included and
                            // the offset matches the text it is applied to.
                            ViewModel.Expression = codeEditor.Document.Text
                                .Insert(
                                    codeEditor.CaretOffset,
                                    element.SettableValue);
                        }
                    }).DisposeWith(disposable);

                // Listens on the hosting window, so the shortcut works while focus is anywhere in
                // that window; Modifiers must equal Control exactly, so Ctrl+Shift+Enter does not
                // match.
                UI.Extensions
                    .GetWindow(this)
                    .Events()
                    .KeyDown
                    .Where(e =>
                        e.KeyboardDevice.Modifiers == ModifierKeys.Control &&
                        e.Key == Key.Enter)
                    .Do(e =>
                    {
                        // Marks the key event handled before the command runs, so later handlers
                        // see it as handled.
                        e.Handled = true;
                        // Copies the text directly, skipping the 700 ms throttle, so
                        // AcceptChangesCommand sees the latest edits.
                        ViewModel.Expression = codeEditor.Document.Text;
                    })
                    .Select(_ => Unit.Default)
                    .InvokeCommand(this, v => v.ViewModel.AcceptChangesCommand)
                    .DisposeWith(disposable);

                // Handler for XPath syntax errors
                this.BindInteraction(ViewModel, vm => vm.ShowXPathParseError,
                    ShowXPathParseErrorHandler)
                    .DisposeWith(disposable);

                // Clear View: close the editor document
                Disposable.Create(() =>
                {
                    // Set before CloseDocument, so from then on the text binding's converter keeps
                    // the editor text rather than replacing it.
                    codeEditor.IsDocumentClosed = true;
                    HostProvider.CloseDocument(codeEditor.DocumentId);
                }).DisposeWith(disposable);
            });
        }

        /// <summary>
        /// Runs on the main thread scheduler because it shows UI, and sets the interaction output
        /// after the box closes, which completes the view model's interaction call.
        /// </summary>
        private IObservable<Unit> ShowCodeEditorMessageHandler(
            IInteractionContext<Unit, Unit> context)
        {
            return Observable.Start(() =>
            {
                _ = UI.Windows.MessageBoxes.Show(
                    UI.Extensions.GetWindow(this),
                    LocalizationUI.Messages.MessageBox_PropertyEditor_CodeEditorMode_Code,
                    LocalizationUI.Messages.MessageBox_PropertyEditor_CodeEditorMode_Attension,
                    System.Windows.MessageBoxButton.OK);
                context.SetOutput(Unit.Default);
            }, RxApp.MainThreadScheduler);
        }

        /// <summary>
        /// Same pattern as the code-mode message, but with the expression-mode text.
        /// </summary>
        private IObservable<Unit> ShowExpressionEditorMessageHandler(
            IInteractionContext<Unit, Unit> context)
        {
            return Observable.Start(() =>
            {
                _ = UI.Windows.MessageBoxes.Show(
                    UI.Extensions.GetWindow(this),
                    LocalizationUI.Messages.MessageBox_PropertyEditor_CodeEditorMode_Expression,
                    LocalizationUI.Messages.MessageBox_PropertyEditor_CodeEditorMode_Attension,
                    System.Windows.MessageBoxButton.OK);
                context.SetOutput(Unit.Default);
            }, RxApp.MainThreadScheduler);
        }

        /// <summary>
        /// The interaction input is formatted into the localized message, so the view model decides
        /// what error text is shown.
        /// </summary>
        private IObservable<Unit> ShowXPathParseErrorHandler(
            IInteractionContext<string, Unit> context)
        {
            return Observable.Start(() =>
            {
                _ = UI.Windows.MessageBoxes.Show(
                    UI.Extensions.GetWindow(this),
                    string.Format(
                        LocalizationUI.Messages.MessageBox_XPathEditor_XPathFormatError_Message,
                        context.Input),
                    LocalizationUI.Messages.MessageBox_XPathEditor_XPathFormatError_Caption,
                    System.Windows.MessageBoxButton.OK);
                context.SetOutput(Unit.Default);
            }, RxApp.MainThreadScheduler);
        }

        /// <summary>
        /// Moves keyboard focus into the editor's text area as soon as it loads, so typing can
        /// start without a click.
        /// </summary>
        private void CodeEditor_Loaded(object sender, RoutedEventArgs e)
            => codeEditor
                .TextArea
                .Focus();

        public void UpdateCodeEditorWithHost(IRoslynHost host)
        {
            // For a step that is not an ExecutableStep, the editor is left unchanged.
            if (ViewModel.Step is not ExecutableStep executableStep)
            {
                return;
            }

            // Compares the bound property's name with the Timeout property's name.
            var isEditingTimeout = ViewModel.StepPropertyValue.PropertyName ==
                nameof(ExecutableStep.Timeout);

            // The step counts as a C# code step only when its ActivityType is exactly
            // ExecuteCSCode.
            var isExecuteCSCodeStep = executableStep.ActivityType ==
                typeof(VALVINOR.Core.Base.ExecuteCSCode);

            // The last argument is true only when both conditions hold; for example, editing
            // Timeout on an ExecuteCSCode step passes false, and so does any property on another
            // activity type.
            codeEditor.Update(
                host,
                true,
                // Disable Draw Globals on editing Timeout property
                isExecuteCSCodeStep && !isEditingTimeout);
        }
    }
}
