// The frontend's requests to change the coverage filters.
using JetBrains.Core;
using JetBrains.Rd.Impl;
using JetBrains.Rd.Reflection;

namespace JetBrains.Rider.Model
{
  [RdModel]
  public class RdDotCoverSettingsHost : RdReflectionBindableBase
  {
    public RdSignal<Unit> ResetFilters { get; }

    public RdSignal<string> AddExcludedAssemblyFilter { get; }

    public RdSignal<string> AddExcludedAttributeFilter { get; }
  }
}
