// Stands in for the diagnostics library's ILog: a named log that writes messages at a level.
using System;

namespace JetBrains.Diagnostics
{
  public interface ILog
  {
    string Category { get; }

    bool IsEnabled(LoggingLevel level);

    void Log(LoggingLevel level, string message, Exception exception = null);
  }
}
