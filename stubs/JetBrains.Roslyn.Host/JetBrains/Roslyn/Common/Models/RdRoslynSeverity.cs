// Stands in for the severity of a Roslyn diagnostic as the IDE's settings pick it, shared by the worker and the frontend.
namespace JetBrains.Roslyn.Common.Models;

public enum RdRoslynSeverity
{
  Default,
  None,
  Hint,
  Suggestion,
  Warning,
  Error
}
