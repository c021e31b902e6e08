// Stands in for the memory profiler's viewer of its controls.
namespace JetBrains.dotMemory.StandaloneComponents.Assembler.Scoping
{
  public class ControlViewer
  {
  }
}
