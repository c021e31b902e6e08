// Stands in for the timeline processing's call stack sample: the ways a thread's sampled range starts and ends.
namespace JetBrains.DotTrace.Features.Processing.Timeline.Layers.Base
{
  public class CallStackSample
  {
    public enum Expand
    {
      ItemStart,
      ItemStop,
      StartThread,
      SyncCallStart,
      SyncCallStop,
      WaitThread,
      WaitingLocks,
      WaitUnlocks
    }
  }
}
