using JetBrains.Core;
using JetBrains.Rd.Reflection;
using JetBrains.Rd.Tasks;

namespace JetBrains.Rider.Model;

/// <summary>One debugger pause: builds a delta of the edits made in it.</summary>
public class BackendDebugPauseSessionModel : RdReflectionBindableBase
{
  public BackendDebugPauseSessionModel() : base(true)
  {
  }

  public RdCall<Unit, BackendHotReloadBuildDeltaResult> BuildDelta { get; }
}
