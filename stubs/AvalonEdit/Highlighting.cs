// Stands in for AvalonEdit's ICSharpCode.AvalonEdit.Highlighting: the definition/rule/colour model and HighlightingManager
// (the stand-in editor keeps these as data; it does not colour the text).
using System.Text.RegularExpressions;
using System.Windows.Media;

namespace ICSharpCode.AvalonEdit.Highlighting
{
    public interface IHighlightingDefinition
    {
        string Name { get; }
        HighlightingRuleSet MainRuleSet { get; }
        HighlightingRuleSet GetNamedRuleSet(string name);
        HighlightingColor GetNamedColor(string name);
        IEnumerable<HighlightingColor> NamedHighlightingColors { get; }
        IDictionary<string, string> Properties { get; }
    }

    public abstract class HighlightingBrush
    {
        public abstract Brush GetBrush();
    }

    public sealed class SimpleHighlightingBrush : HighlightingBrush
    {
        private readonly SolidColorBrush _brush;

        public SimpleHighlightingBrush(Color color) => _brush = new SolidColorBrush(color);

        public override Brush GetBrush() => _brush;
    }

    public class HighlightingColor
    {
        public string Name { get; set; }
        public HighlightingBrush Foreground { get; set; }
        public HighlightingBrush Background { get; set; }
    }

    public class HighlightingRule
    {
        public Regex Regex { get; set; }
        public HighlightingColor Color { get; set; }
    }

    public class HighlightingRuleSet
    {
        public string Name { get; set; }
        public IList<HighlightingRule> Rules { get; } = new List<HighlightingRule>();
    }

    public class HighlightingManager
    {
        private sealed class NamedDefinition : IHighlightingDefinition
        {
            public NamedDefinition(string name) => Name = name;
            public string Name { get; }
            public HighlightingRuleSet MainRuleSet { get; } = new();
            public HighlightingRuleSet GetNamedRuleSet(string name) => MainRuleSet;
            public HighlightingColor GetNamedColor(string name) => null;
            public IEnumerable<HighlightingColor> NamedHighlightingColors => Array.Empty<HighlightingColor>();
            public IDictionary<string, string> Properties { get; } = new Dictionary<string, string>();
        }

        private readonly Dictionary<string, IHighlightingDefinition> _definitions = new(StringComparer.OrdinalIgnoreCase);

        public static HighlightingManager Instance { get; } = new();

        public IHighlightingDefinition GetDefinition(string name)
        {
            lock (_definitions)
            {
                if (!_definitions.TryGetValue(name, out var definition))
                    _definitions[name] = definition = new NamedDefinition(name);
                return definition;
            }
        }
    }
}
