// Stands in for the Roslyn worker's hot reload protocol model: a prepared running process.
using JetBrains.Core;
using JetBrains.Rd.Reflection;
using JetBrains.Rd.Tasks;
using JetBrains.Roslyn.Common.Models;

namespace JetBrains.Roslyn.Host.Models;

/// <summary>A running process prepared for hot reload.</summary>
public class RdPrepareRuntimeHotReloadResult : RdReflectionBindableBase
{
  private RdPrepareRuntimeHotReloadResult() : base(true)
  {
  }

  public RdPrepareRuntimeHotReloadResult(HotReloadAgentConnectionState connectionState, int processId) : base(true)
  {
    ConnectionState = connectionState;
    ProcessId = processId;
  }

  public HotReloadAgentConnectionState ConnectionState { get; }

  public int ProcessId { get; }

  public RdCall<Unit, RdRuntimeHotReloadService> StartRuntimeHotReloadService { get; }
}
