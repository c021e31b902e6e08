// Stands in for the worker library's Roslyn settings: the severity chosen for a diagnostic id.
using JetBrains.Roslyn.Host.Core.Severity;

namespace JetBrains.Roslyn.Host.Integration.Settings;

public abstract class RoslynSettingsService
{
  public abstract RoslynCustomSeverity GetCustomSeverity(string diagnosticId);
}
