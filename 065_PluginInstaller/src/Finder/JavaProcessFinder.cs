/*
 * Supplies a source-generated regex capturing the sun.boot.library.path value up to the first CRLF
 * after it.
 */
using System.Text.RegularExpressions;

namespace PluginInstaller.Finder
{
  public partial class JavaProcessFinder
  {
    [GeneratedRegex(@"(?<= sun\.boot\.library\.path = )(.*?)(?=\r\n)")]
    private static partial Regex BootLibraryPathRegex();
  }
}
