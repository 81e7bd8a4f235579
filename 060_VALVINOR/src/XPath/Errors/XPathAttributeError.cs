/*
 * Error records for one XPath node attribute, each building its message from localized format
 * strings whenever Message is read; ToString returns that message. The base constructor rejects a
 * null node or attribute.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace VALVINOR.XPath.Errors
{
	public abstract class XPathAttributeError
	{
		public XPathAttributeError(
			XPathNode node,
			XPathAttribute attribute)
		{
			Node = node ?? throw new ArgumentNullException(nameof(node));
			Attribute = attribute ??
				throw new ArgumentNullException(nameof(attribute));
		}

		public XPathNode Node { get; }

		public XPathAttribute Attribute { get; }

		public abstract string Message { get; }

		public override string ToString() => Message;
	}

	public class XPathEmptyValueError : XPathAttributeError
	{
		public XPathEmptyValueError(
			XPathNode node,
			XPathAttribute attribute)
			: base(node, attribute)
		{
		}

		/// <summary>
		/// Formats the attribute name into the empty-value template.
		/// </summary>
		public override string Message => string.Format(
			Properties.LocalizedStrings
				.ScriptError_XPathEmptyAttributeValue_Format,
			Attribute.Name);
	}

	public class XPathUndeclaredVariableError : XPathAttributeError
	{
		public XPathUndeclaredVariableError(
			XPathNode node,
			XPathAttribute attribute,
			IEnumerable<string> variableNames)
			: base(node, attribute)
		{
			VariableNames = variableNames ??
				throw new ArgumentNullException(nameof(variableNames));
		}

		public IEnumerable<string> VariableNames { get; }

		/// <summary>
		/// One formatted line per variable name, joined by newlines; an empty name list gives an
		/// empty message. The sequence is enumerated again on each read.
		/// </summary>
		public override string Message => string.Join(
			Environment.NewLine,
			VariableNames.Select(variableName =>
				string.Format(
					Properties.LocalizedStrings
						.ScriptError_XPathReferencesUndeclaredVariable_Format,
					Attribute.Name,
					variableName)));
	}
}
