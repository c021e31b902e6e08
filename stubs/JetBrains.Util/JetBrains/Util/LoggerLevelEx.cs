// Stands in for the platform's logger shortcuts by level.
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
}
