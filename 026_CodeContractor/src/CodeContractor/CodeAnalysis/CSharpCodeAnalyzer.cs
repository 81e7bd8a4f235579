/*
 * Parses a C# source string with Roslyn and yields its syntax nodes, either at once or as an async
 * stream, then narrows them to identifier names and to those not directly under a simple member
 * access. Each call parses the text again, and no state is kept between calls.
 */
namespace CodeContractor.CodeAnalysis;

using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;

using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;

public static class CSharpCodeAnalyzer
{
  public static IEnumerable<SyntaxNode> EnumerateNodes(string expression)
  {
    SyntaxTree tree = CSharpSyntaxTree.ParseText(expression);
    // The root node itself is not included, and the walk runs lazily as the caller iterates.
    return tree.GetRoot().DescendantNodes();
  }

  public static async IAsyncEnumerable<SyntaxNode> EnumerateNodesAsync(string expression, [EnumeratorCancellation] CancellationToken cancellationToken = default)
  {
    SyntaxNode root =
      await CSharpSyntaxTree.ParseText(expression, cancellationToken: cancellationToken)
        .GetRootAsync(cancellationToken)
        .ConfigureAwait(false);

    foreach (SyntaxNode node in root.DescendantNodes())
      yield return node;
  }

  public static IEnumerable<IdentifierNameSyntax> FindIdentifierNames(string expression)
  {
    IEnumerable<SyntaxNode> nodes = EnumerateNodes(expression);
    return nodes.OfType<IdentifierNameSyntax>();
  }

  public static IEnumerable<IdentifierNameSyntax> FindVariableIdentifierNames(string expression)
  {
    IEnumerable<IdentifierNameSyntax> identifierNames = FindIdentifierNames(expression);
    // For "a.b + c", the parent of both a and b is the member access a.b, so only c is returned.
    return identifierNames.Where(syntaxNode => !syntaxNode.Parent.IsKind(SyntaxKind.SimpleMemberAccessExpression));
  }
}
