using Mono.Debugging.Client.Threads;

namespace Mono.Debugging.Client.CallStacks
{
  /// <summary>
  /// The frames of one thread while it is stopped.
  /// </summary>
  public interface ICallStack
  {
    IThread Thread { get; }

    /// <summary>The frames from the top (innermost) one down.</summary>
    System.Collections.Generic.IReadOnlyList<IStackFrame> Frames { get; }

    /// <summary>Null when the thread has no frames.</summary>
    IStackFrame TopFrame { get; }

    int FrameCount => Frames.Count;
  }
}
