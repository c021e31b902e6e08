// Stands in for the timeline processing's kernel thread states of a context switch (the kernel's numbering).
namespace JetBrains.DotTrace.Features.Processing.Timeline.V2.EventCSwitch
{
  public enum State : byte
  {
    Initialized,
    Ready,
    Running,
    Standby,
    Terminated,
    Waiting,
    Transition,
    DeferredReady
  }
}
