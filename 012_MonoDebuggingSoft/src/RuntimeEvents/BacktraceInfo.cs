using JetBrains.Annotations;
using Mono.Debugger.Soft;
using Mono.Debugging.Backend.CallStacks;
using Mono.Debugging.Client.CallStacks;

namespace Mono.Debugging.Soft.RuntimeEvents
{
  /// <summary>The stopped thread's call stack, its top managed frame and that frame's IL offset (-1 without one).</summary>
  public class BacktraceInfo
  {
    public BacktraceInfo([NotNull] ICallStack callStack, [CanBeNull] IStackFrame<StackFrame> topFrame, int currentAddress)
    {
      CallStack = callStack;
      TopFrame = topFrame;
      CurrentAddress = currentAddress;
    }

    [NotNull] public ICallStack CallStack { get; }

    [CanBeNull] public IStackFrame<StackFrame> TopFrame { get; }

    public int CurrentAddress { get; }
  }
}
