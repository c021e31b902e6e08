// Stands in for the coverage engine's log settings of its processes: verbose.
using JetBrains.Application;
using JetBrains.Diagnostics;

namespace JetBrains.dotCover.Shared.Logging;

[ShellComponent]
public class LoggerProvider : ILoggerProvider
{
  public LoggingLevel LoggingLevel => LoggingLevel.VERBOSE;
}
