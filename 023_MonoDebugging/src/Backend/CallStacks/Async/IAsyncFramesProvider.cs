/*
 * Produces async stack frames from a thread's physical frames and exception frames, returned as an
 * IEnumerable and honoring a cancellation token.
 */
using System.Collections.Generic;
using System.Threading;

namespace Mono.Debugging.Backend.CallStacks.Async;

public interface IAsyncFramesProvider<TFrame>
{
    IEnumerable<AsyncStackFrame<TFrame>> GetAsyncFrames(
        IReadOnlyList<IStackFrame<TFrame>> physicalFrames,
        IReadOnlyList<IStackFrame<TFrame>> exceptionFrames,
        CancellationToken cancellationToken);
}
