/*
 * Keeps only frames whose module is present and is not the core library, then appends the one
 * frame right after the last kept one; if no frame qualifies, all frames are returned.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using Mono.Debugging.Autofac;
using Mono.Debugging.Client.CallStacks;

namespace Mono.Debugging.Client.TasksView;

[DebuggerSessionComponent]
public class FramesFilterer
{
  [NotNull]
  public IReadOnlyCollection<IStackFrame> FilterFrames([NotNull] IReadOnlyList<IStackFrame> frames)
  {
    var result = new List<IStackFrame>();
    var lastSkippedFrame = -1;
    for (var i = 0; i < frames.Count; i++)
    {
      var frame = frames[i];
      if (frame.ModuleInfo?.IsCorLib == false)
      {
        result.Add(frame);
        lastSkippedFrame = i;
      }
    }

    if (lastSkippedFrame != -1)
    {
      // For example, frames user, corlib, user, corlib, corlib yield user, user, corlib.
      var index = lastSkippedFrame + 1;
      if (index < frames.Count)
      {
        result.Add(frames[index]);
      }

      return result;
    }

    foreach (var frame in frames)
    {
      result.Add(frame);
    }

    return result;
  }
}
