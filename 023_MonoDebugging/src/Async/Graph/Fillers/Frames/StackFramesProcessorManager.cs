/*
 * Walks each thread's physical call stack and lets every applicable frame processor act on each
 * frame in nested order. For a frame, ProcessBefore runs for all applicable processors first, then
 * the remaining frames toward index 0 are handled recursively, and then ProcessAfter runs for the
 * same processors. An after-step therefore sees every change made while handling the frames nearer
 * the start of the array.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Mono.Debugging.Async.Graph.Fillers.Frames.Processors;
using Mono.Debugging.Backend.CallStacks;
using Mono.Debugging.Backend.Values.ValueRoles.Typed.Decorators.Task;
using Mono.Debugging.Client.Values.Render;
using System.Threading;

namespace Mono.Debugging.Async.Graph.Fillers.Frames
{
  public abstract class StackFramesProcessorManager<TValue, TThread, TFrame> : IAsyncGraphFiller<TValue, TThread>
    where TValue : class
  {
    /// <summary>
    /// Enumerated once per frame by GetApplicableProcessors.
    /// </summary>
    private readonly IEnumerable<IStackFramesProcessor<TValue, TThread, TFrame>> myFramesProcessors;

    protected StackFramesProcessorManager([NotNull] IEnumerable<IStackFramesProcessor<TValue, TThread, TFrame>> framesProcessors)
    {
      myFramesProcessors = framesProcessors;
    }

    public void Fill(AsyncGraphBuilder<TValue, TThread> asyncGraphBuilder,
                     IEnumerable<CallStack> callStacks,
                     IEnumerable<TaskDecorator<TValue>> tasks,
                     IValueFetchOptions options,
                     CancellationToken cancellationToken)
    {
      // Only the call stacks are used here; tasks, options and the token are ignored.
      foreach (var callStack in callStacks)
        ProcessThread(callStack, asyncGraphBuilder);
    }

    private void ProcessThread([NotNull] CallStack callStack, [NotNull] AsyncGraphBuilder<TValue, TThread> graphBuilder)
    {
      var physicalFramesReversed = callStack.GetPhysicalFrames<TFrame>().ToArray();
      // Processing starts at the last element and moves toward index 0; an empty stack passes -1,
      // which returns at once.
      ProcessThreadFrames(physicalFramesReversed, physicalFramesReversed.Length - 1, graphBuilder);
    }

    private void ProcessThreadFrames([NotNull] IReadOnlyList<IStackFrame<TFrame>> stackFrames, int current, [NotNull] AsyncGraphBuilder<TValue, TThread> graphBuilder)
    {
      // Recursion depth equals the frame count, one call per frame.
      if (current < 0)
        return;

      var stackFrame = stackFrames[current];
      // Materialized so that ProcessBefore and ProcessAfter run on the same processors, even if
      // IsApplicable would answer differently after the inner frames change the builder.
      var applicableProcessors = GetApplicableProcessors(stackFrame, graphBuilder);
      foreach (var framesProcessor in applicableProcessors)
        framesProcessor.ProcessBefore(stackFrame, graphBuilder);

      ProcessThreadFrames(stackFrames, current - 1, graphBuilder);

      foreach (var framesProcessor in applicableProcessors)
        framesProcessor.ProcessAfter(stackFrame, graphBuilder);
    }

    [NotNull, ItemNotNull]
    private IReadOnlyCollection<IStackFramesProcessor<TValue, TThread, TFrame>> GetApplicableProcessors([NotNull] IStackFrame<TFrame> stackFrame, [NotNull] AsyncGraphBuilder<TValue, TThread> graphBuilder)
    {
      // ToArray calls IsApplicable exactly once per processor for this frame.
      return myFramesProcessors.Where(x => x.IsApplicable(stackFrame, graphBuilder)).ToArray();
    }
  }
}
