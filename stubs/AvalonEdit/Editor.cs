// Stands in for AvalonEdit's TextEditor, TextArea and Caret: the editing surface is a WPF TextBox kept in step
// with a TextDocument; TextEntering/TextEntered are raised around typed input as AvalonEdit does.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;
using ICSharpCode.AvalonEdit.Highlighting;

namespace ICSharpCode.AvalonEdit.Editing
{
    public class Caret
    {
        private readonly TextArea _area;

        internal Caret(TextArea area) => _area = area;

        public int Offset { get => _area.CaretIndex; set => _area.CaretIndex = value; }

        public int Line => _area.GetLineIndexFromCharacterIndex(_area.CaretIndex) + 1;

        public Rect CalculateCaretRectangle() => _area.GetRectFromCharacterIndex(_area.CaretIndex);
    }

    public partial class TextArea : TextBox
    {
        private TextDocument _document = new();

        public TextArea()
        {
            Caret = new Caret(this);
            AcceptsReturn = true;
            AcceptsTab = true;
            _document.TextChanged += OnDocumentTextChanged;
        }

        public Caret Caret { get; }

        public TextDocument Document
        {
            get => _document;
            set
            {
                _document.TextChanged -= OnDocumentTextChanged;
                _document = value ?? new TextDocument();
                _document.TextChanged += OnDocumentTextChanged;
                OnDocumentTextChanged(this, EventArgs.Empty);
            }
        }

        public event TextCompositionEventHandler TextEntering;

        public event TextCompositionEventHandler TextEntered;

        private void OnDocumentTextChanged(object sender, EventArgs e)
        {
            if (Text != _document.Text)
            {
                var caret = CaretIndex;
                Text = _document.Text;
                CaretIndex = Math.Min(caret, Text.Length);
            }
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            _document.Text = Text;
        }

        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            TextEntering?.Invoke(this, e);
            if (!e.Handled) base.OnPreviewTextInput(e);
        }

        protected override void OnTextInput(TextCompositionEventArgs e)
        {
            base.OnTextInput(e);
            TextEntered?.Invoke(this, e);
        }
    }
}

namespace ICSharpCode.AvalonEdit
{
    public partial class TextEditor : Control
    {
        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register(
            nameof(IsReadOnly), typeof(bool), typeof(TextEditor),
            new PropertyMetadata(false, (d, e) => ((TextEditor)d).TextArea.IsReadOnly = (bool)e.NewValue));

        public static readonly DependencyProperty WordWrapProperty = DependencyProperty.Register(
            nameof(WordWrap), typeof(bool), typeof(TextEditor),
            new PropertyMetadata(false, (d, e) => ((TextEditor)d).TextArea.TextWrapping = (bool)e.NewValue ? TextWrapping.Wrap : TextWrapping.NoWrap));

        public static readonly DependencyProperty ShowLineNumbersProperty = DependencyProperty.Register(
            nameof(ShowLineNumbers), typeof(bool), typeof(TextEditor));

        public static readonly DependencyProperty SyntaxHighlightingProperty = DependencyProperty.Register(
            nameof(SyntaxHighlighting), typeof(IHighlightingDefinition), typeof(TextEditor));

        public static readonly DependencyProperty DocumentProperty = DependencyProperty.Register(
            nameof(Document), typeof(TextDocument), typeof(TextEditor),
            new PropertyMetadata(null, (d, e) => ((TextEditor)d).TextArea.Document = (TextDocument)e.NewValue));

        public TextEditor()
        {
            TextArea = new TextArea();
            var scrollViewer = new FrameworkElementFactory(typeof(ScrollViewer), "PART_ScrollViewer");
            scrollViewer.SetValue(ScrollViewer.HorizontalScrollBarVisibilityProperty, ScrollBarVisibility.Auto);
            scrollViewer.SetValue(ScrollViewer.VerticalScrollBarVisibilityProperty, ScrollBarVisibility.Auto);
            scrollViewer.SetValue(ContentControl.ContentProperty, TextArea);
            Template = new ControlTemplate(typeof(TextEditor)) { VisualTree = scrollViewer };
            Document = TextArea.Document;
            TextArea.TextChanged += (_, _) => TextChanged?.Invoke(this, EventArgs.Empty);
        }

        public TextArea TextArea { get; }

        public event EventHandler TextChanged;

        public TextDocument Document
        {
            get => (TextDocument)GetValue(DocumentProperty);
            set => SetValue(DocumentProperty, value);
        }

        public string Text
        {
            get => TextArea.Document.Text;
            set => TextArea.Document.Text = value;
        }

        public int CaretOffset
        {
            get => TextArea.CaretIndex;
            set => TextArea.CaretIndex = value;
        }

        public int SelectionStart => TextArea.SelectionStart;

        public int SelectionLength => TextArea.SelectionLength;

        public string SelectedText => TextArea.SelectedText;

        public bool IsReadOnly
        {
            get => (bool)GetValue(IsReadOnlyProperty);
            set => SetValue(IsReadOnlyProperty, value);
        }

        public bool WordWrap
        {
            get => (bool)GetValue(WordWrapProperty);
            set => SetValue(WordWrapProperty, value);
        }

        public bool ShowLineNumbers
        {
            get => (bool)GetValue(ShowLineNumbersProperty);
            set => SetValue(ShowLineNumbersProperty, value);
        }

        public IHighlightingDefinition SyntaxHighlighting
        {
            get => (IHighlightingDefinition)GetValue(SyntaxHighlightingProperty);
            set => SetValue(SyntaxHighlightingProperty, value);
        }

        public void Select(int start, int length) => TextArea.Select(start, length);

        public void SelectAll() => TextArea.SelectAll();

        public void ScrollToEnd() => TextArea.ScrollToEnd();
    }
}
