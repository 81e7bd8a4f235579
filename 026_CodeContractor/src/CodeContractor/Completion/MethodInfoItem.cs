/*
 * Keeps a method symbol as plain strings for display: its name, a display string shortened for one
 * position in a semantic model, and one parameter entry per declared parameter, in declaration
 * order.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.CodeAnalysis;

namespace CodeContractor.Completion
{
    public class MethodInfoItem
    {
        public MethodInfoItem(IMethodSymbol symbol, SemanticModel semanticModel, int position)
        {
            if(symbol is null)
            {
                throw new ArgumentNullException(nameof(symbol));
            }

            if(semanticModel is null)
            {
                throw new ArgumentNullException(nameof(semanticModel));
            }

            Name = symbol.Name;
            // The minimal form drops namespaces already in scope at position, so the same method
            // can read differently at different positions.
            DisplayString = symbol.ToMinimalDisplayString(semanticModel, position);
            Parameters = new ReadOnlyCollection<ParamInfoItem>(symbol.Parameters.Select(s => new ParamInfoItem(s)).ToArray());
        }

        public string Name { get; }

        public string DisplayString { get; }

        public ReadOnlyCollection<ParamInfoItem> Parameters { get; }

        public override string ToString()
        {
            return DisplayString;
        }
    }
}
