// Stand-in for the platform's logger shortcuts that time a block at a given logging level.
using System;
using System.Diagnostics;
using JetBrains.Diagnostics;

namespace JetBrains.Util
{
  public static class LoggerStopwatchEx
  {
    /// <summary>The logger when it writes verbose messages, else null.</summary>
    public static ILogger Verbose(this ILogger logger) => logger.IsEnabled(LoggingLevel.VERBOSE) ? logger : null;

    /// <summary>Logs the message with the time until disposal; does nothing on a null logger.</summary>
    public static IDisposable StopwatchCookie(this ILogger logger, string message)
    {
      var stopwatch = Stopwatch.StartNew();
      return new StopwatchCookieDisposable(() => logger?.Log(LoggingLevel.VERBOSE, $"{message}: {stopwatch.ElapsedMilliseconds} ms"));
    }

    private sealed class StopwatchCookieDisposable : IDisposable
    {
      private Action myOnDispose;
      public StopwatchCookieDisposable(Action onDispose) => myOnDispose = onDispose;
      public void Dispose() { myOnDispose?.Invoke(); myOnDispose = null; }
    }
  }
}
