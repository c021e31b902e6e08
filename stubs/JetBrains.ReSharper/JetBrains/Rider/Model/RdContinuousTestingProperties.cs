// Stands in for the IDE's protocol model of the continuous testing properties of the unit test tool window.
using JetBrains.Rd.Impl;
using JetBrains.Rd.Reflection;

namespace JetBrains.Rider.Model;

[RdModel]
public class RdContinuousTestingProperties : RdReflectionBindableBase
{
  public RdList<RdContinuousTestingModeDescriptor> AvailableRunModes { get; }
}
