// Stands in for the timeline processing's thread state of a sample.
namespace JetBrains.DotTrace.Features.Processing.Timeline.V2
{
  public enum ThreadState
  {
    Unknown,
    Runnable,
    Waiting,
    BlockedOnMonitor,
    Terminated
  }
}
