/*
 * Thread adapter that lists the raw frames and returns the top frame, which may be null.
 */
using System.Collections.Generic;
using JetBrains.Annotations;

namespace Mono.Debugging.Backend.Threads;

public interface IFrameEnumerator<out TFrame> : IThreadPhysicalAdapter
{
    IReadOnlyList<TFrame> EnumerateFrames();
    
    [CanBeNull]
    TFrame GetTopFrame();
}
