using System.Collections.Generic;
using JetBrains.Core;
using JetBrains.Rd.Reflection;
using JetBrains.Rd.Tasks;

namespace JetBrains.Rider.Model;

/// <summary>Hot reload of a debugged process: a pause session per debugger pause, and the deltas by build id.</summary>
public class BackendDebugHotReloadService : RdReflectionBindableBase
{
  public BackendDebugHotReloadService() : base(true)
  {
  }

  public RdCall<Unit, BackendDebugPauseSessionModel> StartPauseSession { get; }

  public RdCall<int, List<BackendHotReloadDelta>> GetHotReloadDelta { get; }
}
