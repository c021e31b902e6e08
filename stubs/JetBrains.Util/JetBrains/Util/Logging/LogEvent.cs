// Stand-in for the platform's log event: a message of a category at a level, kept for writing later.
using JetBrains.Diagnostics;

namespace JetBrains.Util.Logging
{
  public sealed class LogEvent
  {
    private LogEvent(string category, LoggingLevel level, string message)
    {
      Category = category;
      Level = level;
      Message = message;
    }

    public string Category { get; }
    public LoggingLevel Level { get; }
    public string Message { get; }

    public static LogEvent CreateStructuredForPlayback(string category, LoggingLevel level, string message) => new LogEvent(category, level, message);
  }
}
