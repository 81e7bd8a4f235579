/*
 * Supplies a source-generated regex matching dotted numbers with at least one dot, e.g. 1.8.0.
 */
using System.Text.RegularExpressions;

namespace PluginInstaller.Comparer
{
  public partial class ExtensionComparer
  {
    [GeneratedRegex(@"\d+(\.\d+)+")]
    private static partial Regex Matcher();
  }
}
