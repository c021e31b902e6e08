// Stand-in for the platform's logger shortcut that runs a block as a named, timed activity.
using System;
using System.Diagnostics;

namespace JetBrains.Util
{
  public static class LoggerActivityEx
  {
    /// <summary>Runs the action, logging its start and its end with the time it took; exceptions pass through.</summary>
    public static void DoActivity(this ILogger logger, string activity, string details, Action action)
    {
      logger.Trace($"{activity} started{(details == null ? "" : ": " + details)}");
      var stopwatch = Stopwatch.StartNew();
      try
      {
        action();
      }
      finally
      {
        logger.Trace($"{activity} finished in {stopwatch.ElapsedMilliseconds} ms");
      }
    }
  }
}
