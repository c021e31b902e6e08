/*
 * Returned by PrepareDebugHotReload; StartDebugHotReloadService takes a port and an id and yields
 * the service that opens pause sessions and hands out deltas by build id.
 */
using JetBrains.Rd.Reflection;
using JetBrains.Rd.Tasks;

namespace JetBrains.Rider.Model;

/// <summary>A debugged process prepared for hot reload.</summary>
public class BackendPrepareDebugHotReloadResult : RdReflectionBindableBase
{
  private BackendPrepareDebugHotReloadResult() : base(true)
  {
  }

  public BackendPrepareDebugHotReloadResult(int processId) : base(true)
  {
    ProcessId = processId;
  }

  public int ProcessId { get; }

  public RdCall<BackendDebugHotReloadServiceArg, BackendDebugHotReloadService> StartDebugHotReloadService { get; }
}
