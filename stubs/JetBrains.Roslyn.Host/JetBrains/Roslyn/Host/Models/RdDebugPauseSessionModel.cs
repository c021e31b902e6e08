// Stands in for the Roslyn worker's hot reload protocol model: one debugger pause.
using JetBrains.Core;
using JetBrains.Rd.Reflection;
using JetBrains.Rd.Tasks;

namespace JetBrains.Roslyn.Host.Models;

/// <summary>Builds a delta of the edits made in one pause.</summary>
public class RdDebugPauseSessionModel : RdReflectionBindableBase
{
  public RdDebugPauseSessionModel() : base(true)
  {
  }

  public RdCall<Unit, RdHotReloadBuildDeltaResult> BuildDelta { get; }
}
