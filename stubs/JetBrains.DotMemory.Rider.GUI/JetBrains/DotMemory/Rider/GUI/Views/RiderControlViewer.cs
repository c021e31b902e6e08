// Stands in for the memory profiler's GUI library: the viewer that shows the profiler's controls in the IDE.
using JetBrains.dotMemory.StandaloneComponents.Assembler.Scoping;

namespace JetBrains.DotMemory.Rider.GUI.Views
{
  /// <summary>Controls are shown in the IDE's tool windows.</summary>
  public class RiderControlViewer : ControlViewer
  {
  }
}
