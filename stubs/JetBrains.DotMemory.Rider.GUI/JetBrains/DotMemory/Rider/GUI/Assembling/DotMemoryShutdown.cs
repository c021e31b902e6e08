// Stands in for the memory profiler's GUI library: the profiler's shutdown in the IDE-hosted UI process.
using JetBrains.Application;
using JetBrains.dotMemory.StandaloneComponents.Assembler.Scoping;

namespace JetBrains.DotMemory.Rider.GUI.Assembling
{
  /// <summary>Shutting the profiler down shuts the process down.</summary>
  public class DotMemoryShutdown(ApplicationShutdownRequests shutdownRequests) : IStandaloneDotMemory
  {
    public void Shutdown() => shutdownRequests.ShutdownRequested(ApplicationShutdownRequests.ShutdownErrorStatus.Success);
  }
}
