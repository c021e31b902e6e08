using System.Threading;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Client.CallStacks;

namespace Mono.Debugging.Client.Threads
{
  /// <summary>
  /// A thread of the debuggee.
  /// </summary>
  public interface IThread
  {
    long Id { get; }

    ICallStack CallStack { get; }

    /// <summary>The exception the thread is stopped on; null when there is none.</summary>
    IValueReference ActiveException { get; }

    ThreadState GetState();
  }
}
