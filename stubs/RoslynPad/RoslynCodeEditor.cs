// Stands in for RoslynPad.Editor: RoslynCodeEditor, a TextEditor whose text is kept in a document of an IRoslynHost;
// GlyphExtensions gives the image for a glyph (none in the stand-in).
using System.Windows.Media;
using ICSharpCode.AvalonEdit;
using Microsoft.CodeAnalysis;
using RoslynPad.Roslyn;

namespace RoslynPad.Editor
{
    public partial class RoslynCodeEditor : TextEditor
    {
        private IRoslynHost? _host;

        public RoslynCodeEditor()
        {
            TextChanged += (_, _) =>
            {
                if (_host is not null && DocumentId is not null)
                    _host.UpdateDocument(DocumentId, Text);
            };
        }

        public DocumentId? DocumentId { get; private set; }

        public ImageSource? ContextActionsIcon { get; set; }

        public bool IsCompletionWindowOpen { get; protected set; }

        /// <summary>Opens the editor's text as a new document of the host (closing the one it had there).</summary>
        public DocumentId Initialize(IRoslynHost roslynHost, string workingDirectory, bool addContextActionsRenderer = true, bool processDiagnostics = true)
        {
            if (_host is not null && DocumentId is not null)
                _host.CloseDocument(DocumentId);
            _host = roslynHost;
            DocumentId = roslynHost.AddDocument(Text, workingDirectory);
            return DocumentId;
        }
    }

    public static class GlyphExtensions
    {
        public static ImageSource? ToImageSource(this Glyph glyph) => null;
    }
}

namespace RoslynPad.Editor.Windows
{
    /// <summary>Namespace of the Windows editor package; its types are in RoslynPad.Editor here.</summary>
    internal static class EditorWindows { }
}
