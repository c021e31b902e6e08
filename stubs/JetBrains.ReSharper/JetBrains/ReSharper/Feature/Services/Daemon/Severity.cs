// Stands in for the IDE's severities of a highlighting.

namespace JetBrains.ReSharper.Feature.Services.Daemon;

public enum Severity
{
  INFO,
  HINT,
  SUGGESTION,
  WARNING,
  ERROR
}
