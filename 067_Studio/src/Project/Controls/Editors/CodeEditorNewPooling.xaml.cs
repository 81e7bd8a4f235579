/*
 * Hosts a code editor taken from a shared pool inside this control's ContainerGrid, and the editor
 * is only rented the first time it is needed. The first read of CodeEditor, of any property that
 * forwards to it, or a call to Initialize rents the editor, styles it and adds it to the grid.
 * Flags given to Update are only stored until the control has loaded and then gets focus, when
 * they are passed to the editor together with the shared Roslyn host. On unload, when the feature
 * flag is on, the editor goes back to the pool and a new lazy slot is made, so a later access
 * rents again.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using ICSharpCode.AvalonEdit.Highlighting;
using Microsoft.CodeAnalysis;
using ReactiveUI;
using Studio.Assistive;
using Studio.Project.Controls.Editors.EditorPool;
using CodeContractor.FeatureManagement;
using CodeContractor.FeatureManagement.Feature;
using EVVIVIO.FeatureFlags;
using RoslynPad.Editor;
using RoslynPad.Roslyn;
using Splat;
using VALVINOR.Extensions;

namespace Studio.Project.Controls.Editors
{
    /// <summary>
    /// Logica di interazione per CodeEditorNewPooling.xaml
    /// </summary>
    public partial class CodeEditorNewPooling : UserControl
    {
        internal const double MinFontScale = 0.25d;
        internal const double MaxFontScale = 8.0d;
        
        /// <summary>
        /// Static, so it is resolved once from the Splat locator and all instances share the same
        /// host provider.
        /// </summary>
        private static readonly IRoslynPadHostProvider _roslynPadHostProvider = Locator.Current.GetRequiredService<IRoslynPadHostProvider>();
        /// <summary>
        /// Not readonly, because Unloaded swaps in a new Lazy after the old editor goes back to the
        /// pool.
        /// </summary>
        private Lazy<CodeEditorNew> _codeEditor;
        /// <summary>
        /// The two flags below are only stored by Update and reach the editor in UpdateEditorHost
        /// on the next focus.
        /// </summary>
        private bool _addContextActionsRenderer;
        private bool _processDiagnostics;
        /// <summary>
        /// Set by Loaded and never cleared here, so focus before the first load leaves the editor
        /// host unchanged.
        /// </summary>
        private bool _isInitialized;

        public CodeEditorNewPooling()
        {
            InitializeComponent();
            // No editor is rented here; that waits for the first read of CodeEditor or of any
            // forwarding property.
            _codeEditor = new Lazy<CodeEditorNew>(InitializeCodeEditor);
        }

        public CodeEditorNew CodeEditor => this._codeEditor.Value;
        public DocumentId DocumentId => this.CodeEditor.DocumentId;
        public bool IsReadOnly { get => this.CodeEditor.IsReadOnly; set => this.CodeEditor.IsReadOnly = value; }
        public ICSharpCode.AvalonEdit.Document.TextDocument Document { get => this.CodeEditor.Document; set => this.CodeEditor.Document = value; }
        public string Text { get => this.CodeEditor.Text; set => this.CodeEditor.Text = value; }
        public VALVINOR.Engine.Context ScriptContext { get => this.CodeEditor.ScriptContext; set => this.CodeEditor.ScriptContext = value; }
        public ViewModels.ProjectScreen.ScriptDocumentViewModel ScriptDocument { get => this.CodeEditor.ScriptDocument; set => this.CodeEditor.ScriptDocument = value; }
        public VALVINOR.Logic.StepPropertyValue EditableStepPropertyValue { get => this.CodeEditor.EditableStepPropertyValue; set => this.CodeEditor.EditableStepPropertyValue = value; }
        public bool IsFontScalingEnabled { get => this.CodeEditor.IsFontScalingEnabled; set => this.CodeEditor.IsFontScalingEnabled = value; }
        public double FontScale { get => this.CodeEditor.FontScale; set => this.CodeEditor.FontScale = value; }
        public bool IsDocumentClosed { get => this.CodeEditor.IsDocumentClosed; set => this.CodeEditor.IsDocumentClosed = value; }

        /// <summary>
        /// Lets the control be passed where an AvalonEdit TextEditor is expected, by handing over
        /// the rented editor (renting it first if needed).
        /// </summary>
        public static implicit operator ICSharpCode.AvalonEdit.TextEditor(CodeEditorNewPooling editor) => editor.CodeEditor;
        public void Initialize()
        {
            // Reading Value forces the lazy factory to run, so the editor is rented and placed in
            // the grid now, not on first use.
            _ = this._codeEditor.Value;
        }

        internal void Update(bool addContextActionsRenderer, bool processDiagnostics)
        {
            this._addContextActionsRenderer = addContextActionsRenderer;
            this._processDiagnostics = processDiagnostics;
        }

        /// <summary>
        /// Runs once per Lazy, so a rented editor gets this style and font setup again each time it
        /// is taken from the pool.
        /// </summary>
        private CodeEditorNew InitializeCodeEditor()
        {
            var editor = EditorPool.EditorPool.Rent();
            editor.Style = (Style)Application.Current.Resources["RaldeVoPropertyPanelCodeEditorNew"];
            editor.ShowLineNumbers = false;
            editor.VerticalScrollBarVisibility = ScrollBarVisibility.Visible;
            editor.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
            editor.FontFamily = new FontFamily("Montserrat");
            editor.FontSize = 13;
            editor.Padding = new Thickness(10, 4, 10, 4);
            editor.MinHeight = 32;
            editor.SyntaxHighlighting = HighlightingManager.Instance.GetDefinition("C#");
            // A WPF element can have only one visual parent, so Unloaded removes the editor from
            // this grid before returning it to the pool.
            this.ContainerGrid.Children.Add(editor);
            return editor;
        }

        private void ContainerGrid_GotFocus(object sender, RoutedEventArgs e)
        {
            this.UpdateEditorHost();
        }

        private void UpdateEditorHost()
        {
            if (this._isInitialized)
            {
                // Runs on every focus, so the editor gets the current flags again each time, even
                // if they are unchanged.
                this.CodeEditor.Update(_roslynPadHostProvider.Host, this._addContextActionsRenderer, this._processDiagnostics);                
            }            
        }


        private void ContainerGrid_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // When any key except Space is released, a synthetic Ctrl+Space press is sent to the
            // editor. For example, typing "a" ends with Ctrl down, Space down, Space up, Ctrl up.
            if (e.Key != Key.Space)
            {
                // Presses carry timestamp 0 and releases 100, so the releases come after the
                // presses.
                var keyDownEventCtrl = new KeyEventArgs(Keyboard.PrimaryDevice, PresentationSource.FromVisual(this.CodeEditor), 0, Key.LeftCtrl)
                {
                    RoutedEvent = Keyboard.KeyDownEvent,
                };
                var keyDownEventSpace = new KeyEventArgs(Keyboard.PrimaryDevice, PresentationSource.FromVisual(this.CodeEditor), 0, Key.Space)
                {
                    RoutedEvent = Keyboard.KeyDownEvent,
                };
                // The order mirrors a physical chord: Ctrl goes down first and comes up last.
                this.CodeEditor.RaiseEvent(keyDownEventCtrl);
                this.CodeEditor.RaiseEvent(keyDownEventSpace);

                var keyUpEventSpace = new KeyEventArgs(Keyboard.PrimaryDevice, PresentationSource.FromVisual(this.CodeEditor), 100, Key.Space)
                {
                    RoutedEvent = Keyboard.KeyUpEvent,
                };
                var keyUpEventCtrl = new KeyEventArgs(Keyboard.PrimaryDevice, PresentationSource.FromVisual(this.CodeEditor), 100, Key.LeftCtrl)
                {
                    RoutedEvent = Keyboard.KeyUpEvent,
                };
                this.CodeEditor.RaiseEvent(keyUpEventSpace);
                this.CodeEditor.RaiseEvent(keyUpEventCtrl);
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            this._isInitialized = true;
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // With the flag off, the editor stays in the grid and the Lazy is kept, so reloading
            // this control reuses the same editor.
            if (RpaFeatureManager.IsEnabled(CodeContractor.FeatureManagement.Features.CombineOpenParameterWindows))
            {
                var editor = this.CodeEditor;
                this.ContainerGrid.Children.Remove(editor);
                EditorPool.EditorPool.Return(editor);
                // A fresh Lazy means the next access after a reload rents an editor and adds it to
                // the grid again.
                this._codeEditor = new Lazy<CodeEditorNew>(InitializeCodeEditor);
            }
        }
    }
}
