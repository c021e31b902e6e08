// Stands in for the profiler libraries' snapshot-list action that shows a snapshot's unpacked files in the file manager.
namespace JetBrains.Common.SnapshotManagement.Actions;

public class ShowUnpackedInExplorerAction : RecentSnapshotActionBase
{
}
