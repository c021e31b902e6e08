// Stands in for the coverage engine's log settings of its processes.
using JetBrains.Diagnostics;

namespace JetBrains.dotCover.Shared.Logging;

public interface ILoggerProvider
{
  LoggingLevel LoggingLevel { get; }
}
