// Stands in for the diagnostics library's LogEx: level shortcuts on ILog.
using System;

namespace JetBrains.Diagnostics
{
  public static class LogEx
  {
    public static bool IsTraceEnabled(this ILog log) => log.IsEnabled(LoggingLevel.TRACE);

    public static LogWithLevel? WhenTrace(this ILog log) =>
      log.IsEnabled(LoggingLevel.TRACE) ? new LogWithLevel(log, LoggingLevel.TRACE) : null;

    public static LogWithLevel? WhenVerbose(this ILog log) =>
      log.IsEnabled(LoggingLevel.VERBOSE) ? new LogWithLevel(log, LoggingLevel.VERBOSE) : null;

    public static void Trace(this ILog log, string message) => log.Log(LoggingLevel.TRACE, message);

    public static void Verbose(this ILog log, string message) => log.Log(LoggingLevel.VERBOSE, message);

    public static void Info(this ILog log, string message) => log.Log(LoggingLevel.INFO, message);

    public static void Info(this ILog log, string format, params object[] args) => log.Log(LoggingLevel.INFO, string.Format(format, args));

    public static void Warn(this ILog log, string message) => log.Log(LoggingLevel.WARN, message);

    public static void Warn(this ILog log, Exception exception, string message = null) => log.Log(LoggingLevel.WARN, message ?? exception.Message, exception);

    public static void Error(this ILog log, string message) => log.Log(LoggingLevel.ERROR, message);

    /// <summary>Runs the action; an exception is logged as a warning and swallowed.</summary>
    public static void CatchWarn(this ILog log, Action action) => log.CatchSilent(action);

    public static void Error(this ILog log, Exception exception, string message = null) => log.Log(LoggingLevel.ERROR, message ?? exception.Message, exception);

    public static void Catch(this ILog log, Action action)
    {
      try
      {
        action();
      }
      catch (Exception e)
      {
        log.Error(e);
      }
    }

    /// <summary>Runs the action; a failure is logged at the warning level and goes no further.</summary>
    public static void CatchSilent(this ILog log, Action action)
    {
      try
      {
        action();
      }
      catch (Exception e)
      {
        log.Warn(e);
      }
    }
  }
}
