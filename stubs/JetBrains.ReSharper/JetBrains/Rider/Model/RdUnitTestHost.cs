// Stands in for the IDE's protocol model of unit testing in a solution.
using JetBrains.Rd.Reflection;

namespace JetBrains.Rider.Model;

[RdExt]
public class RdUnitTestHost : RdExtReflectionBindableBase
{
  public RdContinuousTestingProperties ContinuousTestingProperties { get; }
}
