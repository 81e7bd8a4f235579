// Stands in for AvalonEdit's ICSharpCode.AvalonEdit.Document: TextDocument (text with change notification) and ISegment.
using System.ComponentModel;

namespace ICSharpCode.AvalonEdit.Document
{
    public interface ISegment
    {
        int Offset { get; }
        int Length { get; }
        int EndOffset { get; }
    }

    public class TextSegment : ISegment
    {
        public int StartOffset { get; set; }
        public int Length { get; set; }
        public int Offset => StartOffset;
        public int EndOffset => StartOffset + Length;
    }

    public sealed class TextDocument : INotifyPropertyChanged
    {
        private string _text;

        public TextDocument() : this(string.Empty) { }

        public TextDocument(string text) => _text = text ?? string.Empty;

        public event PropertyChangedEventHandler PropertyChanged;

        public event EventHandler TextChanged;

        public string Text
        {
            get => _text;
            set
            {
                value ??= string.Empty;
                if (_text == value) return;
                _text = value;
                TextChanged?.Invoke(this, EventArgs.Empty);
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Text)));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(TextLength)));
            }
        }

        public int TextLength => _text.Length;

        public string GetText(int offset, int length) => _text.Substring(offset, length);

        public void Insert(int offset, string text) => Replace(offset, 0, text);

        public void Replace(ISegment segment, string text) => Replace(segment.Offset, segment.Length, text);

        public void Replace(int offset, int length, string text) => Text = _text.Remove(offset, length).Insert(offset, text ?? string.Empty);
    }
}
