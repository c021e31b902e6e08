// Stands in for the IDE's table of the highlighter ids each severity may be drawn with.
using System.Collections.Generic;
using System.Linq;

namespace JetBrains.ReSharper.Feature.Services.Daemon;

public static class HighlightingAttributeIds
{
  public static readonly Dictionary<Severity, HashSet<string>> ValidHighlightingsForSeverity =
    System.Enum.GetValues<Severity>().ToDictionary(severity => severity, _ => new HashSet<string>());
}
