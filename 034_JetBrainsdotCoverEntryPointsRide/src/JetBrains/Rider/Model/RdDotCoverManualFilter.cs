// The nodes the user excluded from a snapshot's tree, as the frontend sees them.
using System.Collections.Generic;
using JetBrains.Core;
using JetBrains.Rd.Impl;
using JetBrains.Rd.Reflection;
using JetBrains.Rd.Tasks;

namespace JetBrains.Rider.Model
{
  [RdModel]
  public class RdDotCoverManualFilter : RdReflectionBindableBase
  {
    public RdProperty<bool> CanResetExcludedNodes { get; }

    public RdSignal<Unit> ResetExcludedNodes { get; }
  }
}
