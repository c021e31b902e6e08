// The target framework filter of a snapshot's tree in the frontend.
using System.Collections.Generic;
using JetBrains.Core;
using JetBrains.Rd.Impl;
using JetBrains.Rd.Reflection;
using JetBrains.Rd.Tasks;

namespace JetBrains.Rider.Model
{
  [RdModel]
  public class RdDotCoverTargetFrameworkFilter : RdReflectionBindableBase
  {
    public RdProperty<string> Text { get; }

    public RdProperty<string> Description { get; }

    public RdProperty<bool> Visible { get; }

    /// <summary>
    /// Both lists are held as single values. Monikers are records, so a moniker in one list equals
    /// one in the other when the Id and ShortName match.
    /// </summary>
    public RdProperty<List<RdDotCoverTargetFrameworkMoniker>> AllTargetFrameworks { get; }

    public RdProperty<List<RdDotCoverTargetFrameworkMoniker>> SelectedTargetFrameworks { get; }

    /// <summary>
    /// Each firing carries one moniker, so changing several frameworks takes one signal per
    /// framework.
    /// </summary>
    public RdSignal<RdDotCoverTargetFrameworkMoniker> Select { get; }

    public RdSignal<RdDotCoverTargetFrameworkMoniker> Unselect { get; }
  }
}
