// Addition to the soft debugger client library's VirtualMachine: its threads asked for with a blocking request, as Debian's build hands the threads reply to a delegate's BeginInvoke, which .NET doesn't run.
using System.Collections.Generic;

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
  }
}
