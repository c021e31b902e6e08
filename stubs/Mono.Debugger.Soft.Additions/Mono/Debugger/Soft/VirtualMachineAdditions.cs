// Addition to the soft debugger client library's VirtualMachine: its threads asked for with a blocking request, as Debian's build hands the threads reply to a delegate's BeginInvoke, which .NET doesn't run; the wait for events bounded by a lifetime; whether an event set left the runtime suspended.
using System;
using System.Collections.Generic;
using JetBrains.Lifetimes;

namespace Mono.Debugger.Soft
{
  public static class VirtualMachineAdditions
  {
    private const int VirtualMachineCommandSet = 1, AllThreadsCommand = 2;

    /// <summary>The runtime's managed threads.</summary>
    public static IList<ThreadMirror> GetThreadsDirectly(this VirtualMachine vm)
    {
      var reply = new DirectRequest(vm, VirtualMachineCommandSet, AllThreadsCommand);
      var getThread = typeof(VirtualMachine).GetMethod("GetThread", DirectRequest.Internal, new[] { typeof(long) });
      var threads = new ThreadMirror[reply.ReadInt()];
      for (var i = 0; i < threads.Length; i++)
        threads[i] = (ThreadMirror) getThread.Invoke(vm, new object[] { reply.ReadId() });
      return threads;
    }

    /// <summary>
    /// Whether the runtime waits to be resumed after the event set: it does when the set's suspend policy says so, and
    /// at its start event, whose policy a runtime with an incorrect start policy reports as none.
    /// </summary>
    public static bool ShouldResume(this VirtualMachine vm, EventSet set) =>
      set.SuspendPolicy != SuspendPolicy.None || set.Events[0] is VMStartEvent &&
      !Mono.Debugger.Soft.VirtualMachineVersionEx.VM_STARTUP_EVENT_HasCorrectSuspendPolicy(vm.Version);

    /// <summary>
    /// The next event set, waiting at most <paramref name="timeout"/> ms (null when none came; a negative timeout waits on)
    /// while <paramref name="lifetime"/> lives: its end cancels the wait.
    /// </summary>
    public static EventSet GetNextEventSet(this VirtualMachine vm, int timeout = -1, Lifetime lifetime = default)
    {
      var deadline = timeout < 0 ? DateTime.MaxValue : DateTime.UtcNow.AddMilliseconds(timeout);
      while (true)
      {
        if (!lifetime.IsAlive)
          throw new OperationCanceledException("The lifetime of the wait for the runtime's events ended");
        var set = vm.GetNextEventSet((int) Math.Min(100, Math.Max(0, (deadline - DateTime.UtcNow).TotalMilliseconds)));
        if (set != null || DateTime.UtcNow >= deadline)
          return set;
      }
    }
  }
}
