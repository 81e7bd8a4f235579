using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using VALVINOR.Logic;

namespace Studio.Project.Commands
{
	/// <summary>Finds and replaces a variable's name in C# expressions: as a whole identifier, not as a member (after '.').</summary>
	public class VariableSearchService
	{
		private static Regex Identifier(string name) => new(@"(?<![\w@.])" + Regex.Escape(name) + @"(?!\w)");

		public int CountInText(string? text, string name) => string.IsNullOrEmpty(text) ? 0 : Identifier(name).Matches(text).Count;

		public string ReplaceInText(string text, string oldName, string newName) =>
			string.IsNullOrEmpty(text) ? text : Identifier(oldName).Replace(text, newName);

		/// <summary>The property values of the steps whose expression uses the name.</summary>
		public IReadOnlyList<StepPropertyValue> Find(IEnumerable<AbstractStep> steps, string name) =>
			steps.SelectMany(s => s.PropertyValues).Where(p => CountInText(p.Expression, name) > 0).ToList();
	}
}
