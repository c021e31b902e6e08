// Stands in for the platform's command-line text helpers.
using System.Collections.Generic;
using System.Linq;

namespace JetBrains.Util
{
  public static class CommandLineUtil
  {
    /// <summary>Joins arguments into one command line, quoting those with spaces or quotes.</summary>
    public static string ToString(IEnumerable<string> args) =>
      string.Join(" ", args.Select(a => a.Length > 0 && a.IndexOfAny(new[] { ' ', '\t', '"' }) < 0 ? a : "\"" + a.Replace("\"", "\\\"") + "\""));
  }
}
