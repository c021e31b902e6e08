// Stand-in for the platform's logger shortcuts that take the logger as an argument.
using System;
using JetBrains.Diagnostics;

namespace JetBrains.Util
{
  public static class ILoggerEx
  {
    /// <summary>The computed value; a failure is logged and gives the default (the logger as an argument, no extension: LoggerPerformanceEx has that form).</summary>
    public static T CatchAsAlgorithmError<T>(ILogger logger, Func<T> func) => LoggerPerformanceEx.CatchAsAlgorithmError(logger, func);

    /// <summary>A logger whose category is this one's with the name added.</summary>
    public static ILogger GetSublogger(this ILogger logger, string name) => JetBrains.Util.Logging.Logger.GetLogger($"{logger.Category} [{name}]");

    public static void Warn(this ILogger logger, Exception exception, ExceptionOrigin origin, string message) =>
      JetBrains.Diagnostics.LogEx.Warn(logger, exception, message);

    public static void Warn(this ILogger logger, string message) => JetBrains.Diagnostics.LogEx.Warn(logger, message);

    /// <summary>The logger when it writes warnings, else null.</summary>
    public static ILogger? WhenWarn(this ILogger logger) => logger.IsEnabled(LoggingLevel.WARN) ? logger : null;

    public static void Warn(this ILogger logger, Exception exception, string mes = null) => logger.Log(LoggingLevel.WARN, mes ?? exception.Message, exception);

    public static void Warn(this ILogger logger, string format, params object[] args) => logger.Log(LoggingLevel.WARN, string.Format(format, args));
    public static void Warn(this ILogger logger, Exception exception, string format, params object[] args) => logger.Log(LoggingLevel.WARN, string.Format(format, args), exception);

    public static void Verbose(this ILogger logger, string message) => logger.Log(LoggingLevel.VERBOSE, message);

    public static void Trace(this ILogger logger, string message) => logger.Log(LoggingLevel.TRACE, message);

    public static void Trace(this ILogger logger, Exception exception) => logger.Log(LoggingLevel.TRACE, exception.Message, exception);

    public static void Info(this ILogger logger, string message) => logger.Log(LoggingLevel.INFO, message);

    public static void Info(this ILogger logger, string format, params object[] args) => logger.Log(LoggingLevel.INFO, string.Format(format, args));

    public static void Verbose(this ILogger logger, string format, params object[] args) => logger.Log(LoggingLevel.VERBOSE, string.Format(format, args));

    public static void Trace(this ILogger logger, string format, params object[] args) => logger.Log(LoggingLevel.TRACE, string.Format(format, args));

    public static bool IsTraceEnabled(this ILogger logger) => logger.IsEnabled(LoggingLevel.TRACE);

    public static void Error(this ILogger logger, string message) => logger.Log(LoggingLevel.ERROR, message);

    public static void Error(this ILogger logger, Exception exception, string message = null) => logger.Log(LoggingLevel.ERROR, message ?? exception.Message, exception);
    public static void LogException(this ILogger logger, Exception exception) => logger.Error(exception);

    public static void LogException(this ILogger logger, LoggingLevel level, Exception exception, string message = null) => logger.Log(level, message ?? exception.Message, exception);

    /// <summary>As above; the origin says where the exception came from, which this stand-in doesn't record.</summary>
    public static void LogException(this ILogger logger, LoggingLevel level, Exception exception, ExceptionOrigin origin, string message) => logger.LogException(level, exception, message);

    public static void Error(this ILogger logger, string format, params object[] args) => logger.Log(LoggingLevel.ERROR, string.Format(format, args));
    public static void LogAssertion(this ILogger logger, string message) => logger.Error("Assertion failed: " + message);


    /// <summary>Runs the action; an exception is logged as an error and swallowed.</summary>
    public static void Catch(this ILogger logger, Action action)
    {
      try { action(); }
      catch (Exception e) { logger.Error(e); }
    }

    /// <summary>Runs the action; an exception is logged as a warning and swallowed.</summary>
    public static void CatchWarn(this ILogger logger, Action action)
    {
      try { action(); }
      catch (Exception e) { logger.Log(LoggingLevel.WARN, e.Message, e); }
    }

    /// <summary>The function's result; an exception is logged as a warning and gives the default.</summary>
    public static T CatchWarn<T>(this ILogger logger, Func<T> function)
    {
      try { return function(); }
      catch (Exception e) { logger.Log(LoggingLevel.WARN, e.Message, e); return default; }
    }

    /// <summary>Logs the message as an error when the condition doesn't hold.</summary>
    public static void Assert(this ILogger logger, bool condition, string message)
    {
      if (!condition) logger.Error(message);
    }

    public static void LogExceptionSilently(this ILogger logger, Exception exception) => logger.Log(LoggingLevel.WARN, exception.Message, exception);

    /// <summary>Runs the function; an exception is logged as an error and gives the default value.</summary>
    public static T Catch<T>(this ILogger logger, Func<T> func)
    {
      try { return func(); }
      catch (Exception e) { logger.Error(e); return default; }
    }

    /// <summary>As above; the origin tells where the exception came from.</summary>
    public static T Catch<T>(this ILogger logger, Func<T> func, ExceptionOrigin origin) => logger.Catch(func);

    /// <summary>Runs a named calculation, logging its start and how long it took at verbose level.</summary>
    public static T DoCalculation<T>(this ILogger logger, string operationName, string description, Func<T> calculation)
    {
      logger.Verbose($"{operationName}: {description}");
      var start = DateTime.UtcNow;
      var result = calculation();
      logger.Verbose($"{operationName}: done in {(DateTime.UtcNow - start).TotalMilliseconds:F0} ms");
      return result;
    }
  }
}
