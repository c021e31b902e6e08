using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Mono.Debugger.Soft;
using Mono.Debugging.Backend.CallStacks;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Steppers;

namespace Mono.Debugging.Soft.Steppers
{
  /// <summary>Where a thread stands when the runtime ended its step: the step's request and the thread's frames then.</summary>
  public class SoftAfterStepState : AfterStepState<ThreadMirror, SoftStepContext>
  {
    private readonly StepEventRequest myRequest;
    private readonly ICallStack myCallStack;
    [CanBeNull] private readonly IStackFrame<StackFrame> myFrame;

    public SoftAfterStepState([NotNull] ThreadMirror thread, StepEventRequest request, [NotNull] ICallStack callStack,
      [CanBeNull] IStackFrame<StackFrame> frame, [NotNull] SoftDebuggerSession session)
      : base(session.ThreadsManager.GetThread(thread))
    {
      myRequest = request;
      myCallStack = callStack;
      myFrame = frame;
    }

    /// <summary>The runtime hands over one event set at a time: nothing waits for the thread.</summary>
    public override bool HasQueuedCallbacks(ThreadMirror thread) => false;

    public override bool IsValid() => myFrame != null;

    public override bool ContinueOnStepIn() => false;

    /// <summary>The runtime's line steps already skip code without sequence points.</summary>
    public override bool ShouldStepThrough() => false;

    public override long GetThreadId() => Thread.Thread.Id;

    public override IEnumerable<CallStackElementShortInfo> EnumerateCallStackElements() =>
      myCallStack.Frames.OfType<IStackFrame<StackFrame>>().Select(frame =>
        new CallStackElementShortInfo((uint) frame.Frame.Method.MetadataToken, (uint) frame.Frame.ILOffset, frame.Frame.Method.FullName));

    public override bool IsStepOut() => myRequest?.Depth == StepDepth.Out;

    public override bool IsStepIn() => myRequest?.Depth == StepDepth.Into;

    public override SoftStepContext CreateStepContext() => new SoftStepContext(Thread.Thread);

    public override string GetMethodPositionPresentation() =>
      myFrame == null ? "<no managed frame>" : $"{myFrame.Frame.Method.FullName} at IL offset {myFrame.Frame.ILOffset}";
  }
}
