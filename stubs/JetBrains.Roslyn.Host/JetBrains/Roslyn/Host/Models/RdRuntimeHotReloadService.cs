// Stands in for the Roslyn worker's hot reload protocol model: hot reload of a running process.
using System.Collections.Generic;
using JetBrains.Core;
using JetBrains.Rd.Reflection;
using JetBrains.Rd.Tasks;

namespace JetBrains.Roslyn.Host.Models;

/// <summary>Builds, applies and hands out deltas.</summary>
public class RdRuntimeHotReloadService : RdReflectionBindableBase
{
  public RdRuntimeHotReloadService() : base(true)
  {
  }

  public RdCall<Unit, RdHotReloadBuildDeltaResult> BuildDelta { get; }

  public RdCall<int, RdApplyDeltaResult> ApplyHotReloadDelta { get; }

  public RdCall<int, List<RdHotReloadDelta>> GetHotReloadDelta { get; }
}
