/*
 * Declares a per-frame hook into async graph building: a processor reports whether it applies to a
 * stack frame for a given graph builder, and exposes steps named for running before and after that
 * frame.
 */
using JetBrains.Annotations;
using Mono.Debugging.Backend.CallStacks;

namespace Mono.Debugging.Async.Graph.Fillers.Frames.Processors;

public interface IStackFramesProcessor<TValue, TThread, in TFrame>
    where TValue : class
{
    bool IsApplicable([NotNull] IStackFrame<TFrame> stackFrame, [NotNull] AsyncGraphBuilder<TValue, TThread> graphBuilder);
    void ProcessBefore([NotNull] IStackFrame<TFrame> stackFrame, [NotNull] AsyncGraphBuilder<TValue, TThread> graphBuilder);
    void ProcessAfter([NotNull] IStackFrame<TFrame> stackFrame, [NotNull] AsyncGraphBuilder<TValue, TThread> graphBuilder);
}
