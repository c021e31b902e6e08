// Stands in for the memory profiler's GUI library: the runnable projects of the IDE's solution.
namespace JetBrains.DotMemory.Rider.GUI.Components
{
  /// <summary>The runnable projects of the IDE's solution, which snapshots can be filtered by.</summary>
  public class RunnableSolutionProjects
  {
  }
}
