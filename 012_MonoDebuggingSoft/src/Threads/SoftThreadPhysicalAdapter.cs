using System.Collections.Generic;
using System.Linq;
using Mono.Debugger.Soft;
using Mono.Debugging.Backend.Threads;
using Mono.Debugging.Backend.Values.ValueReferences;

namespace Mono.Debugging.Soft.Threads
{
  /// <summary>A Mono runtime thread's id, name and managed frames as the runtime reports them.</summary>
  public class SoftThreadPhysicalAdapter : IThreadPhysicalAdapter, IFrameEnumerator<StackFrame>
  {
    private readonly ThreadMirror myThread;

    public SoftThreadPhysicalAdapter(ThreadMirror thread) => myThread = thread;

    /// <summary>The operating system's id of the thread.</summary>
    public long GetId() => myThread.TID;

    public int? GetManagedId() => (int) myThread.ThreadId;

    public string GetName() => myThread.Name;

    /// <summary>The runtime reports exceptions through exception events, not per thread.</summary>
    public bool HasActiveException => false;

    public IValueReference GetActiveExceptionReference() => null;

    public IReadOnlyList<StackFrame> EnumerateFrames() => myThread.GetFramesDirectly();

    public StackFrame GetTopFrame() => EnumerateFrames().FirstOrDefault();
  }
}
