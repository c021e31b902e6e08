// Stands in for the IDE's diagnostics model of a solution.
using JetBrains.Rd.Impl;
using JetBrains.Rd.Reflection;

namespace JetBrains.Rider.Model;

[RdExt]
public class RdDiagnosticsModel : RdExtReflectionBindableBase
{
  public RdMap<string, RdSpecialPath> SpecialPaths { get; }
}
