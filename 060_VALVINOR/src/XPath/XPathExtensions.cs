/*
 * Checks the enabled C#-expression attributes of XPath settings against the variable names in an
 * execution context and returns a read-only list of errors.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using VALVINOR.Engine;
using VALVINOR.XPath.Errors;
using CodeContractor.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp.Syntax;

namespace VALVINOR.XPath
{
    public static class XPathExtensions
    {
        public static ReadOnlyCollection<XPathAttributeError> CheckAttributeErrors(this XPathSettings settings, Context context)
        {
            if (settings == null)
                throw new ArgumentNullException(nameof(settings));

            // With no context or no nodes there is nothing to check, so an empty list comes back;
            // only null settings throw.
            if (context == null || settings.Nodes == null)
                return Array.Empty<XPathAttributeError>().ToList().AsReadOnly();

            var variables = context.Select(variable => variable.Name).ToArray();

            var errorList = new List<XPathAttributeError>();

            foreach (var node in settings.Nodes)
            {
                if (node.Attributes is null)
                    continue;

                foreach (var attribute in node.Attributes)
                {
                    // Disabled attributes and plain literal values are skipped.
                    if (attribute.IsEnabled != true || attribute.IsCSharpExpression != true)
                        continue;

                    if (String.IsNullOrWhiteSpace(attribute.Value))
                    {
                        errorList.Add(new XPathEmptyValueError(node, attribute));
                        continue;
                    }

                    // Identifiers in the expression minus declared names; e.g. "a + b" with only a
                    // declared leaves b, giving one error. Except also drops duplicates, so a
                    // repeated name is listed once.
                    var undeclaredVariables =
                            CSharpCodeAnalyzer
                                .FindVariableIdentifierNames(attribute.Value)
                                .Select(static syntaxNode => syntaxNode.Identifier.ValueText)
                                .Except(variables);

                    if (undeclaredVariables.Any())
                        errorList.Add(new XPathUndeclaredVariableError(node, attribute, undeclaredVariables));
                }
            }

            return errorList.AsReadOnly();
        }
    }
}
