/*
 * Typed call stack exposing backend frames, raw frames, async frames and an optional top frame.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using Mono.Debugging.Client.CallStacks;

namespace Mono.Debugging.Backend.CallStacks;

public interface ICallStack<out TFrame> : Client.CallStacks.ICallStack
{
    IReadOnlyList<IStackFrame<TFrame>> Frames { get; }
    /// <summary>
    /// Client Frames reuses the typed list; IReadOnlyList covariance makes this valid.
    /// </summary>
    IReadOnlyList<Client.CallStacks.IStackFrame> Client.CallStacks.ICallStack.Frames => Frames;
    [CanBeNull]
    IStackFrame<TFrame> TopFrame { get; }

    IReadOnlyList<TFrame> RawFrames { get; }

    IReadOnlyList<IStackFrame<TFrame>> AsyncFrames { get; }

    internal TFrame PhysicalTopFrame { get; }
}
