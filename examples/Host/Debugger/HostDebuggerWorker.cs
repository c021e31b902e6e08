// The debugger worker's global side as the host plays it: one per process, initialized once by the container.
using JetBrains.Lifetimes;
using Mono.Debugging.Autofac;

namespace Host.Debugger
{
  [DebuggerGlobalComponent]
  public class HostDebuggerWorker : IInitializable
  {
    [Injected] public Lifetime Lifetime { get; set; }

    public int InitializeCount { get; private set; }

    public void Initialize() => InitializeCount++;
  }
}
