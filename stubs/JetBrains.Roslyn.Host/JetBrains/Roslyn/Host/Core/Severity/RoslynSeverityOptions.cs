// Stands in for the worker library's severity choices of the settings.
using System.Collections.Generic;
using System.Windows.Media;

namespace JetBrains.Roslyn.Host.Core.Severity;

public static class RoslynSeverityOptions
{
  public static readonly IReadOnlyList<RoslynSeverityOption> Values =
  [
    new(RoslynCustomSeverity.Default, "Default", new Color(255, 128, 128, 128)),
    new(RoslynCustomSeverity.None, "Do not show", new Color(0, 0, 0, 0)),
    new(RoslynCustomSeverity.Hint, "Hint", new Color(255, 128, 128, 128)),
    new(RoslynCustomSeverity.Suggestion, "Suggestion", new Color(255, 0, 128, 0)),
    new(RoslynCustomSeverity.Warning, "Warning", new Color(255, 255, 165, 0)),
    new(RoslynCustomSeverity.Error, "Error", new Color(255, 255, 0, 0)),
  ];
}
