// Stand-in for the platform's logger helpers that time a block and catch a failing computation.
using System;

namespace JetBrains.Util
{
  public static class LoggerPerformanceEx
  {
    public static IDisposable PerformanceCookie(this ILogger logger, string message) => logger.StopwatchCookie(message);

    /// <summary>The computed value; a failure is logged as an error and gives the default.</summary>
    public static T CatchAsAlgorithmError<T>(this ILogger logger, Func<T> func)
    {
      try
      {
        return func();
      }
      catch (Exception exception)
      {
        logger.Error(exception);
        return default;
      }
    }
  }
}
