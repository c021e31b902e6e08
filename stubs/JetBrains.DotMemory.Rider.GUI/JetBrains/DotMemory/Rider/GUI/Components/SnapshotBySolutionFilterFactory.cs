// Stands in for the memory profiler's GUI library: the snapshot filter by the IDE solution's projects.
using JetBrains.Common.Util.DataPipes;
using JetBrains.dotMemory.Model.Interface;

namespace JetBrains.DotMemory.Rider.GUI.Components
{
  /// <summary>Filters snapshots by the solution's runnable projects while the switch is on.</summary>
  public class SnapshotBySolutionFilterFactory(IDataController<bool> filterBySolution, RunnableSolutionProjects projects) : ISnapshotFilterFactory
  {
    public IDataController<bool> FilterBySolution { get; } = filterBySolution;

    public RunnableSolutionProjects Projects { get; } = projects;
  }
}
