// A snapshot's configuration in the frontend.
using System.Collections.Generic;
using JetBrains.Core;
using JetBrains.Rd.Impl;
using JetBrains.Rd.Reflection;
using JetBrains.Rd.Tasks;

namespace JetBrains.Rider.Model
{
  [RdModel]
  public class RdDotCoverSnapshotConfigurationViewModel : RdReflectionBindableBase
  {
    /// <summary>
    /// Each of these is an RdProperty, so it holds one current bool that is shared over the
    /// protocol, not a one-off event.
    /// </summary>
    public RdProperty<bool> HighlightingEnabled { get; }

    public RdProperty<bool> FlattenNamespaces { get; }
  }
}
