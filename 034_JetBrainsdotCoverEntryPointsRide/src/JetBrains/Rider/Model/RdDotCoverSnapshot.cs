// A coverage snapshot shown in the frontend: its tree, configuration, filters and search.
using System.Collections.Generic;
using JetBrains.Core;
using JetBrains.Rd.Impl;
using JetBrains.Rd.Reflection;
using JetBrains.Rd.Tasks;

namespace JetBrains.Rider.Model
{
  [RdModel]
  public class RdDotCoverSnapshot : RdReflectionBindableBase
  {
    /// <summary>
    /// Both this snapshot and the workspace that holds it hand themselves to DotCoverModels.Init
    /// when they are constructed.
    /// </summary>
    public RdDotCoverSnapshot() => DotCoverModels.Init(this);

    public RdDotCoverCoverageTreeViewModel CoverageTree { get; }

    public RdDotCoverSnapshotConfigurationViewModel Configuration { get; }

    public RdDotCoverManualFilter ManualFilter { get; }

    public RdDotCoverTargetFrameworkFilter TargetFrameworkFilter { get; }

    public RdDotCoverCoverageTreeSearch Search { get; }

    /// <summary>
    /// A Unit signal carries no payload, so a listener learns only that an action fired on the
    /// coverage tree, not which action or which node.
    /// </summary>
    public RdSignal<Unit> CoverageTreeActionFired { get; }
  }
}
