// Stands in for the diagnostics library's Log: hands out named logs that write to standard error at or above a level.
using System;

namespace JetBrains.Diagnostics
{
  public static class Log
  {
    public static LoggingLevel DefaultLevel { get; set; } = LoggingLevel.WARN;

    public static ILog Root { get; } = GetLog("Root");

    public static ILog GetLog(string category) => new TextLog(category);

    public static ILog GetLog(Type type) => GetLog(type.FullName);

    public static ILog GetLog<T>() => GetLog(typeof(T));

    private sealed class TextLog : ILog
    {
      public TextLog(string category) => Category = category;

      public string Category { get; }

      public bool IsEnabled(LoggingLevel level) => level != LoggingLevel.OFF && level <= DefaultLevel;

      public void Log(LoggingLevel level, string message, Exception exception = null)
      {
        if (!IsEnabled(level)) return;
        Console.Error.WriteLine($"{DateTime.Now:HH:mm:ss.fff} {level,-7} {Category} {message}{(exception == null ? "" : Environment.NewLine + exception)}");
      }
    }
  }
}
