/*
 * Supplies an AvalonEdit highlighting definition whose one rule paints matches of a
 * caller-supplied regular expression yellow. UpdateRegExRule puts the new regex on a shared rule
 * and makes it the only rule in MainRuleSet; before the first call the rule set is empty, so
 * nothing is highlighted.
 */
using ICSharpCode.AvalonEdit.Highlighting;
using System.Collections.Generic;
using System.Windows.Media;
using System.Text.RegularExpressions;

namespace Studio.Assistive;

public class AvalonEditHighLightingDefinition : IHighlightingDefinition
{
    public AvalonEditHighLightingDefinition()
    {
    }

    public HighlightingRuleSet MainRuleSet { get; } = new();
    public IEnumerable<HighlightingColor> NamedHighlightingColors { get; } = new[] { _color };
    public IDictionary<string, string> Properties { get; } = new Dictionary<string, string>();

    public string Name => "RegExHighlightingDefinition";

    public HighlightingColor GetNamedColor(string name) => _color;
    public HighlightingRuleSet GetNamedRuleSet(string name) => MainRuleSet;

    public void UpdateRegExRule(Regex newRegex)
    {
        var rules = MainRuleSet.Rules;
        if (rules is not null)
        {
            _regexRule.Regex = newRegex;
            rules.Clear();
            rules.Add(_regexRule);
        }
    }

    private static readonly HighlightingColor _color = new()
    {
        Background = new SimpleHighlightingBrush(Colors.Yellow)
    };

    /// <summary>
    /// This is static, so every instance shares one rule, and an update through one definition also
    /// changes the regex seen by the others.
    /// </summary>
    private static HighlightingRule _regexRule = new()
    {
        Color = _color
    };
}
