// Stands in for the severity the worker applies to a diagnostic id; Default keeps the analyzer's own.
namespace JetBrains.Roslyn.Host.Core.Severity;

public enum RoslynCustomSeverity
{
  Default = -1,
  None,
  Hint,
  Suggestion,
  Warning,
  Error
}
