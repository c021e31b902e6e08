// Stands in for the timeline processing's kernel wait reasons of a context switch (the kernel's numbering).
namespace JetBrains.DotTrace.Features.Processing.Timeline.V2.EventCSwitch
{
  public enum Reason : byte
  {
    Executive,
    FreePage,
    PageIn,
    PoolAllocation,
    DelayExecution,
    Suspended,
    UserRequest
  }
}
