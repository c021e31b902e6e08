using JetBrains.Core;
using JetBrains.Rd.Reflection;
using JetBrains.Rd.Tasks;
using JetBrains.Roslyn.Common.Models;

namespace JetBrains.Rider.Model;

/// <summary>A process prepared for hot reload through its agent; its service starts only after a successful connection.</summary>
public class BackendPrepareRuntimeHotReloadResult : RdReflectionBindableBase
{
  private BackendPrepareRuntimeHotReloadResult() : base(true)
  {
  }

  public BackendPrepareRuntimeHotReloadResult(HotReloadAgentConnectionState connectionState, int processId) : base(true)
  {
    ConnectionState = connectionState;
    ProcessId = processId;
  }

  public HotReloadAgentConnectionState ConnectionState { get; }

  public int ProcessId { get; }

  public RdCall<Unit, BackendRuntimeHotReloadService> StartRuntimeHotReloadService { get; }
}
