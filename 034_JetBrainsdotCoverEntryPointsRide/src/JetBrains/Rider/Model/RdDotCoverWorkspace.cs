// A coverage workspace shown in the frontend: its current snapshot.
using System.Collections.Generic;
using JetBrains.Core;
using JetBrains.Rd.Impl;
using JetBrains.Rd.Reflection;
using JetBrains.Rd.Tasks;

namespace JetBrains.Rider.Model
{
  [RdModel]
  public class RdDotCoverWorkspace : RdReflectionBindableBase
  {
    public RdDotCoverWorkspace() => DotCoverModels.Init(this);

    public RdProperty<RdDotCoverSnapshot> Snapshot { get; }
  }
}
