// Stands in for the Roslyn worker's hot reload protocol model: a prepared debugged process.
using JetBrains.Rd.Reflection;
using JetBrains.Rd.Tasks;

namespace JetBrains.Roslyn.Host.Models;

/// <summary>A debugged process prepared for hot reload.</summary>
public class RdPrepareDebugHotReloadResult : RdReflectionBindableBase
{
  private RdPrepareDebugHotReloadResult() : base(true)
  {
  }

  public RdPrepareDebugHotReloadResult(int processId) : base(true)
  {
    ProcessId = processId;
  }

  public int ProcessId { get; }

  public RdCall<RdDebugHotReloadServiceArg, RdDebugHotReloadService> StartDebugHotReloadService { get; }
}
