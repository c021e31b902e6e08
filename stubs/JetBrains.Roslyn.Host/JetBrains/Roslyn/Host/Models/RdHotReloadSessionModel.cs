// Stands in for the Roslyn worker's hot reload protocol model: a started session.
using JetBrains.Rd.Reflection;
using JetBrains.Rd.Tasks;

namespace JetBrains.Roslyn.Host.Models;

/// <summary>A started hot reload session.</summary>
public class RdHotReloadSessionModel : RdReflectionBindableBase
{
  public RdHotReloadSessionModel() : base(true)
  {
  }

  public RdCall<RdPrepareRuntimeHotReloadArg, RdPrepareRuntimeHotReloadResult> PrepareRuntimeHotReload { get; }

  public RdCall<RdPrepareDebugHotReloadArg, RdPrepareDebugHotReloadResult> PrepareDebugHotReload { get; }
}
