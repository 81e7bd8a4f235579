/*
 * Keeps a parameter's fully qualified type display and its name as strings, detached from the
 * symbol.
 */
using Microsoft.CodeAnalysis;

namespace CodeContractor.Completion
{
    public class ParamInfoItem
    {
        public ParamInfoItem(IParameterSymbol symbol)
        {
            Type = symbol.Type.ToDisplayString();
            Name = symbol.Name;
        }

        public string Type { get; }

        public string Name { get; }
    }
}
