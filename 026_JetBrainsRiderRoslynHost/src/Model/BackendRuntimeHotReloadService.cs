using System.Collections.Generic;
using JetBrains.Core;
using JetBrains.Rd.Reflection;
using JetBrains.Rd.Tasks;

namespace JetBrains.Rider.Model;

/// <summary>Hot reload of a running process: builds a delta of the edits, applies it by build id, or hands it out.</summary>
public class BackendRuntimeHotReloadService : RdReflectionBindableBase
{
  public BackendRuntimeHotReloadService() : base(true)
  {
  }

  public RdCall<Unit, BackendHotReloadBuildDeltaResult> BuildDelta { get; }

  public RdCall<int, BackendApplyDeltaResult> ApplyHotReloadDelta { get; }

  public RdCall<int, List<BackendHotReloadDelta>> GetHotReloadDelta { get; }
}
