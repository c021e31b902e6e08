// Stands in for the IDE model's kinds of log entry.
namespace JetBrains.Rider.Model.Loggers
{
  public enum LogEntryType
  {
    Trace,
    Info,
    Warning,
    Error
  }
}
