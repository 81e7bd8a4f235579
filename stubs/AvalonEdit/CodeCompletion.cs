// Stands in for AvalonEdit's ICSharpCode.AvalonEdit.CodeCompletion: a completion popup window listing ICompletionData
// under the caret; the selected item completes the segment StartOffset..EndOffset.
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;

namespace ICSharpCode.AvalonEdit.CodeCompletion
{
    public interface ICompletionData
    {
        ImageSource Image { get; }
        string Text { get; }
        object Content { get; }
        object Description { get; }
        double Priority { get; }
        void Complete(TextArea textArea, ISegment completionSegment, EventArgs insertionRequestEventArgs);
    }

    public class CompletionList : ListBox
    {
        internal CompletionWindow Window { get; set; }

        public CompletionList()
        {
            ItemsSource = CompletionData;
            DisplayMemberPath = nameof(ICompletionData.Content);
            MouseDoubleClick += (_, e) => RequestInsertion(e);
        }

        public IList<ICompletionData> CompletionData { get; } = new ObservableCollection<ICompletionData>();

        public ICompletionData SelectedCompletionData => SelectedItem as ICompletionData;

        /// <summary>Selects the first item starting with the text (case-insensitive), else the first containing it.</summary>
        public void SelectItem(string text)
        {
            SelectedItem = CompletionData.FirstOrDefault(x => x.Text.StartsWith(text, StringComparison.OrdinalIgnoreCase))
                           ?? CompletionData.FirstOrDefault(x => x.Text.Contains(text, StringComparison.OrdinalIgnoreCase));
            if (SelectedItem is not null) ScrollIntoView(SelectedItem);
        }

        public void RequestInsertion(EventArgs e)
        {
            if (SelectedCompletionData is { } data && Window is { } window)
            {
                data.Complete(window.TextArea, new TextSegment { StartOffset = window.StartOffset, Length = window.EndOffset - window.StartOffset }, e);
                window.Close();
            }
        }
    }

    public class CompletionWindow : Window
    {
        public CompletionWindow(TextArea textArea)
        {
            TextArea = textArea;
            StartOffset = EndOffset = textArea.CaretIndex;
            CompletionList = new CompletionList { Window = this };
            Content = CompletionList;
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
            ShowActivated = false;
            ShowInTaskbar = false;
            SizeToContent = SizeToContent.WidthAndHeight;
            MaxHeight = 300;
            Owner = GetWindow(textArea);
            var caret = textArea.GetRectFromCharacterIndex(textArea.CaretIndex);
            var screen = textArea.PointToScreen(caret.BottomLeft);
            Left = screen.X;
            Top = screen.Y;
            textArea.TextChanged += OnTextChanged;
            textArea.PreviewKeyDown += OnTextAreaKeyDown;
            Closed += (_, _) =>
            {
                textArea.TextChanged -= OnTextChanged;
                textArea.PreviewKeyDown -= OnTextAreaKeyDown;
            };
        }

        public TextArea TextArea { get; }

        public CompletionList CompletionList { get; }

        public int StartOffset { get; set; }

        public int EndOffset { get; set; }

        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            EndOffset = TextArea.CaretIndex;
            if (EndOffset < StartOffset) Close();
            else CompletionList.SelectItem(TextArea.Text.Substring(StartOffset, EndOffset - StartOffset));
        }

        private void OnTextAreaKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Escape: Close(); e.Handled = true; break;
                case Key.Enter or Key.Tab: CompletionList.RequestInsertion(e); e.Handled = true; break;
                case Key.Down: CompletionList.SelectedIndex = Math.Min(CompletionList.SelectedIndex + 1, CompletionList.Items.Count - 1); e.Handled = true; break;
                case Key.Up: CompletionList.SelectedIndex = Math.Max(CompletionList.SelectedIndex - 1, 0); e.Handled = true; break;
            }
        }
    }
}
