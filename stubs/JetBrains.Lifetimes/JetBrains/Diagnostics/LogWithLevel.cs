// Stands in for the diagnostics library's level-bound log that LogEx.WhenTrace hands out when tracing is on.
namespace JetBrains.Diagnostics
{
  public readonly struct LogWithLevel
  {
    private readonly ILog myLog;
    private readonly LoggingLevel myLevel;

    public LogWithLevel(ILog log, LoggingLevel level)
    {
      myLog = log;
      myLevel = level;
    }

    public void Log(string message) => myLog.Log(myLevel, message);
  }
}
