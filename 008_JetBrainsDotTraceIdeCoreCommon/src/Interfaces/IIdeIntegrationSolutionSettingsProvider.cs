using JetBrains.Common.Util.DataPipes;

namespace JetBrains.DotTrace.Ide.Core.Common.Interfaces
{
  /// <summary>
  /// Whether to filter snapshots according to the current solution.
  /// </summary>
  public interface IIdeIntegrationSolutionSettingsProvider
  {
    /// <summary>
    /// This is a read-write boolean. When it is true, the snapshot lists show only snapshots that
    /// belong to the open solution.
    /// </summary>
    IDataController<bool> FilterSnapshotsBySolution { get; }
  }
}
