using JetBrains.Rd.Impl;
using JetBrains.Rd.Reflection;

namespace JetBrains.Rider.Model;

/// <summary>Between the backend and the IDE frontend: the open solution's state.</summary>
[RdExt]
public class RiderSolutionLifecycle : RdExtReflectionBindableBase
{
  public RdProperty<SourceGeneratorsStatus> SourceGeneratorsStatus { get; }
}
