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
    public System.Exception? Exception { get; private init; }

    private string? myText;

    internal static LogEvent Create(string category, LoggingLevel level, string message, System.Exception? exception, string text) =>
      new LogEvent(category, level, message) { Exception = exception, myText = text };

    /// <summary>The formatted log line.</summary>
    public override string ToString() => myText ?? Message;

    public static LogEvent CreateStructuredForPlayback(string category, LoggingLevel level, string message) => new LogEvent(category, level, message);
  }
}
