// Stands in for the platform's logger shortcuts by level (the others are in ILoggerEx).
using System.Collections.Generic;
using System;

namespace JetBrains.Util;

public static class LoggerLevelEx
{
  public static void LogAggregatedException(this ILogger logger, AggregateException? exception)
  {
    foreach (var inner in exception?.Flatten().InnerExceptions ?? (IEnumerable<Exception>) Array.Empty<Exception>()) logger.LogException(inner);
  }
}
