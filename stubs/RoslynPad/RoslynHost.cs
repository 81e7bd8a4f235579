// Stands in for RoslynPad.Roslyn: IRoslynHost/RoslynHost keep each editor's text as a C# script document of one
// AdhocWorkspace; CodeActionExtensions and Glyph serve the code-action converters.
using System.Collections.Immutable;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CodeActions;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.Text;

namespace RoslynPad.Roslyn
{
    public interface IRoslynHost
    {
        DocumentId AddDocument(string text, string workingDirectory);
        Document? GetDocument(DocumentId documentId);
        void UpdateDocument(DocumentId documentId, string text);
        void CloseDocument(DocumentId documentId);
    }

    public class RoslynHost : IRoslynHost
    {
        private readonly AdhocWorkspace _workspace = new();
        private readonly ImmutableArray<MetadataReference> _references;
        private readonly IReadOnlyList<string> _imports;

        public RoslynHost(IEnumerable<MetadataReference> references, IEnumerable<string> imports)
        {
            _references = references.ToImmutableArray();
            _imports = imports.ToList();
        }

        public Workspace Workspace => _workspace;

        public DocumentId AddDocument(string text, string workingDirectory)
        {
            lock (_workspace)
            {
                var name = "Script" + Guid.NewGuid().ToString("N");
                var options = new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary, usings: _imports);
                var project = _workspace.AddProject(ProjectInfo.Create(
                    ProjectId.CreateNewId(), VersionStamp.Create(), name, name, LanguageNames.CSharp,
                    compilationOptions: options,
                    parseOptions: new CSharpParseOptions(kind: SourceCodeKind.Script),
                    metadataReferences: _references));
                var document = _workspace.AddDocument(DocumentInfo.Create(
                    DocumentId.CreateNewId(project.Id), name + ".csx", sourceCodeKind: SourceCodeKind.Script,
                    loader: TextLoader.From(TextAndVersion.Create(SourceText.From(text ?? string.Empty), VersionStamp.Create())),
                    filePath: System.IO.Path.Combine(workingDirectory ?? string.Empty, name + ".csx")));
                return document.Id;
            }
        }

        public Document? GetDocument(DocumentId documentId)
        {
            lock (_workspace)
                return _workspace.CurrentSolution.GetDocument(documentId);
        }

        public void UpdateDocument(DocumentId documentId, string text)
        {
            lock (_workspace)
            {
                if (_workspace.CurrentSolution.GetDocument(documentId) is { } document)
                    _workspace.TryApplyChanges(document.WithText(SourceText.From(text ?? string.Empty)).Project.Solution);
            }
        }

        public void CloseDocument(DocumentId documentId)
        {
            if (documentId is null) return;
            lock (_workspace)
            {
                if (_workspace.CurrentSolution.GetProject(documentId.ProjectId) is { } project)
                    _workspace.TryApplyChanges(project.Solution.RemoveProject(project.Id));
            }
        }
    }

    public enum Glyph
    {
        None,
        CodeAction,
        Error,
        Warning,
        Info,
    }
}

namespace RoslynPad.Roslyn.CodeActions
{
    public static class CodeActionExtensions
    {
        /// <summary>The actions a code action groups (its NestedActions), empty for a leaf action.</summary>
        public static ImmutableArray<CodeAction> GetCodeActions(this CodeAction codeAction) => codeAction.NestedActions;

        public static Glyph GetGlyph(this CodeAction codeAction) => codeAction.NestedActions.IsDefaultOrEmpty ? Glyph.CodeAction : Glyph.None;
    }
}

namespace RoslynPad.Roslyn.Completion
{
    /// <summary>A completion item of the host (the text it inserts and its description).</summary>
    public sealed record CompletionItem(string DisplayText, string Description);
}
