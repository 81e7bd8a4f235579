using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using CodeContractor;
using CodeContractor.Completion;
using Microsoft.CodeAnalysis.CSharp;
using ObsaNex.Assemblies;
using Splat;

namespace VALVINOR.Engine
{
    /// <summary>A completion the code editor offers: its text, a lazily loaded description and Roslyn's tags (kind, accessibility).</summary>
    public class CompletionItemImpl
    {
        public CompletionItemImpl(CompletionItem item)
        {
            Text = item.Text;
            Description = item.Description;
            Tags = item.Tags;
        }

        public string Text { get; }

        public Task<string> Description { get; }

        public ImmutableArray<string> Tags { get; }
    }

    /// <summary>One overload of the method the caret is in the arguments of.</summary>
    public class MethodInfoItemImpl
    {
        public MethodInfoItemImpl(MethodInfoItem item) => DisplayString = item.DisplayString;

        /// <summary>The overload's signature, as the method-info popup shows it.</summary>
        public string DisplayString { get; }

        public override string ToString() => DisplayString;
    }

    public static partial class Coder
    {
        /// <summary>
        /// The completions at <paramref name="position"/> of an expression or code text, with the variables of
        /// <paramref name="context"/> in scope as typed locals.
        /// </summary>
        public static IEnumerable<CompletionItemImpl> GetComplitionList(string text, int position, Context context, IEnumerable<string> namespaces)
        {
            var prefix = DeclareVariables(context);
            return Completion().Complete(prefix + text, prefix.Length + position, namespaces ?? DefaultNamespaces)
                .Select(item => new CompletionItemImpl(item));
        }

        /// <summary>The overloads of the method whose argument list holds <paramref name="position"/>.</summary>
        public static async Task<List<MethodInfoItemImpl>> GetMethodOverloadsAsync(string text, int position, Context context, IEnumerable<string> namespaces)
        {
            var prefix = DeclareVariables(context);
            var overloads = await Completion().TryGetMethodInfoAsync(prefix + text, prefix.Length + position, namespaces ?? DefaultNamespaces);
            return (overloads ?? Enumerable.Empty<MethodInfoItem>()).Select(item => new MethodInfoItemImpl(item)).ToList();
        }

        private static RoslynCompletion Completion()
        {
            if (Locator.Current.GetService<IAssemblyLoadContextService>() == null)
            {
                Locator.CurrentMutable.RegisterLazySingleton<IAssemblyLoadContextService>(() => new AssemblyLoadContextService());
            }

            return new RoslynCompletion();
        }

        private static string DeclareVariables(Context context)
        {
            var declarations = new StringBuilder();
            foreach (var variable in (context ?? Enumerable.Empty<ContextVariable>())
                .Where(x => SyntaxFacts.IsValidIdentifier(x.Name) && SyntaxFacts.GetKeywordKind(x.Name) == SyntaxKind.None)
                .GroupBy(x => x.Name).Select(g => g.First()))
            {
                declarations.Append(TypeName(variable.Type)).Append(' ').Append(variable.Name).Append(" = default;").Append('\n');
            }

            return declarations.ToString();
        }
    }
}

namespace VALVINOR.Logic
{
    public partial class Script
    {
        /// <summary>The namespaces the script's expressions are compiled with.</summary>
        public IEnumerable<string> AllNamespaces => Engine.Coder.DefaultNamespaces;
    }
}
