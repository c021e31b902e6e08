// Stands in for the worker library's severity conversions.
using JetBrains.Roslyn.Common.Models;

namespace JetBrains.Roslyn.Host.Core.Severity;

public static class RoslynSeverityEx
{
  public static RoslynCustomSeverity ToRoslynCustomSeverity(this RdRoslynSeverity severity) => (RoslynCustomSeverity)((int)severity - 1);

  public static RdRoslynSeverity ToProtocol(this RoslynCustomSeverity severity) => (RdRoslynSeverity)((int)severity + 1);
}
