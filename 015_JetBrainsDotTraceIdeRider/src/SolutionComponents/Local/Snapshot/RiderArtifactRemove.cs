/*
 * Closes a snapshot that is open in the IDE before it is deleted, using the snapshot's index file
 * path to find it.
 */
using JetBrains.Annotations;
using JetBrains.Common.SnapshotManagement;
using JetBrains.DotTrace.Ide.Core.Common.Interfaces;
using JetBrains.ProjectModel;

namespace JetBrains.DotTrace.Ide.Rider.SolutionComponents.Local.Snapshot
{
  [SolutionComponent]
  public class RiderArtifactRemove : IIdePrepareSnapshotRemove
  {
    private readonly RiderDotTraceSnapshotManager mySnapshotManager;

    public RiderArtifactRemove([NotNull] RiderDotTraceSnapshotManager snapshotManager)
    {
      mySnapshotManager = snapshotManager;
    }

    public void BeforeDeleteSnapshot(IRecentSnapshot snapshot)
    {
      // Only a try-close is requested, because the snapshot being removed may not be open at all.
      mySnapshotManager.TryCloseSnapshot(snapshot.IndexFilePath.Value);
    }
  }
}
