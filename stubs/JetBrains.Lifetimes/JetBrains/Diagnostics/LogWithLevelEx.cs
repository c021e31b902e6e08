// Stands in for the diagnostics library's level-bound logging helpers: a trace log when tracing is on, and a cookie that logs how long a block took.
using System;
using System.Diagnostics;

namespace JetBrains.Diagnostics
{
  public static class LogWithLevelEx
  {
    /// <summary>The trace-level log, or null when tracing is off.</summary>
    public static LogWithLevel? Trace(this ILog log) => log.WhenTrace();

    /// <summary>Logs the message now and again, with the time taken, when disposed; does nothing for a null log.</summary>
    public static IDisposable StopwatchCookie(this LogWithLevel? log, string message)
    {
      if (log is not { } level) return null;
      level.Log(message);
      var stopwatch = Stopwatch.StartNew();
      return new Cookie(() => level.Log($"{message} finished in {stopwatch.ElapsedMilliseconds} ms"));
    }

    private sealed class Cookie(Action onDispose) : IDisposable
    {
      public void Dispose() => onDispose();
    }
  }
}
