// Stands in for the profiler libraries' snapshot-list action that shows a snapshot's file in the file manager.
namespace JetBrains.Common.SnapshotManagement.Actions;

public class ShowInExplorerAction : RecentSnapshotActionBase
{
}
