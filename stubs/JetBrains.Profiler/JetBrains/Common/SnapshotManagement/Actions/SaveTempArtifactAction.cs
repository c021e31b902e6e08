// Stands in for the profiler libraries' snapshot-list action that keeps a temporary snapshot.
namespace JetBrains.Common.SnapshotManagement.Actions;

public class SaveTempArtifactAction : RecentSnapshotActionBase
{
}
