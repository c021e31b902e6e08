using JetBrains.Rd.Reflection;
using JetBrains.Rd.Tasks;

namespace JetBrains.Rider.Model;

/// <summary>A started hot reload session: prepares a running or a debugged process.</summary>
public class BackendHotReloadSessionModel : RdReflectionBindableBase
{
  public BackendHotReloadSessionModel() : base(true)
  {
  }

  public RdCall<BackendPrepareRuntimeHotReloadArg, BackendPrepareRuntimeHotReloadResult> PrepareRuntimeHotReload { get; }

  public RdCall<BackendPrepareDebugHotReloadArg, BackendPrepareDebugHotReloadResult> PrepareDebugHotReload { get; }
}
