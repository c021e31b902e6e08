using Mono.Debugger.Soft;
using Mono.Debugging.Client.Steppers;

namespace Mono.Debugging.Soft.Steppers
{
  /// <summary>The runtime thread a step starts on.</summary>
  public class SoftStepContext : StepContext<ThreadMirror>
  {
    public SoftStepContext(ThreadMirror thread) : base(thread)
    {
    }

    public override long GetThreadId() => Thread.Id;
  }
}
