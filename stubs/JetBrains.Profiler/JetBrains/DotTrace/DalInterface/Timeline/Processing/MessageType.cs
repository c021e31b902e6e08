// Stands in for the profiler libraries' kinds of message that snapshot processing reports.
namespace JetBrains.DotTrace.DalInterface.Timeline.Processing;

public enum MessageType
{
  Info,
  Warning,
  Error,
  CaughtException
}
