// Stands in for the memory profiler's GUI library: the probe states as the IDE shows them.
using JetBrains.dotMemory.StandaloneComponents.Assembler.Scoping;

namespace JetBrains.DotMemory.Rider.GUI.Components
{
  /// <summary>Probe states are shown by the IDE as they are.</summary>
  public class RiderProbeStateTransform : IProbeStateTransform
  {
  }
}
