// Stands in for the Roslyn worker's hot reload protocol model: hot reload of a debugged process.
using System.Collections.Generic;
using JetBrains.Core;
using JetBrains.Rd.Reflection;
using JetBrains.Rd.Tasks;

namespace JetBrains.Roslyn.Host.Models;

/// <summary>Pause sessions and deltas.</summary>
public class RdDebugHotReloadService : RdReflectionBindableBase
{
  public RdDebugHotReloadService() : base(true)
  {
  }

  public RdCall<Unit, RdDebugPauseSessionModel> StartPauseSession { get; }

  public RdCall<int, List<RdHotReloadDelta>> GetHotReloadDelta { get; }
}
