// Stands in for the platform's logger shortcuts by level.
using System.Collections.Generic;
using System;
using JetBrains.Diagnostics;

namespace JetBrains.Util;

public static class LoggerLevelEx
{
  public static bool IsTraceEnabled(this ILogger logger) => logger.IsEnabled(LoggingLevel.TRACE);

  public static void Trace(this ILogger logger, string message) => logger.Log(LoggingLevel.TRACE, message);

  public static void Verbose(this ILogger logger, string message) => logger.Log(LoggingLevel.VERBOSE, message);

  public static void Error(this ILogger logger, string message) => logger.Log(LoggingLevel.ERROR, message);

  public static void LogException(this ILogger logger, Exception exception) => logger.Log(LoggingLevel.ERROR, exception.Message, exception);

  public static void LogAggregatedException(this ILogger logger, AggregateException? exception)
  {
    foreach (var inner in exception?.Flatten().InnerExceptions ?? (IEnumerable<Exception>) Array.Empty<Exception>()) logger.LogException(inner);
  }
}
