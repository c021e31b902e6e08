using JetBrains.Common.SnapshotManagement;

namespace JetBrains.DotTrace.Ide.Core.Common.Interfaces
{
  /// <summary>
  /// Allow plugin prepare to snapshot removing
  /// </summary>
  public interface IIdePrepareSnapshotRemove
  {
    /// <summary>
    /// The delete action calls this before removing the snapshot file, while the file still exists.
    /// </summary>
    void BeforeDeleteSnapshot(IRecentSnapshot snapshot);
  }
}
