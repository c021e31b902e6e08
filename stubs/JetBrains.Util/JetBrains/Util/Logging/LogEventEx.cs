// Stand-in for the platform's logger overload that writes a prepared log event.
namespace JetBrains.Util.Logging
{
  public static class LogEventEx
  {
    public static void Log(this ILogger logger, LogEvent logEvent) => logger.Log(logEvent.Level, logEvent.Message);
  }
}
