// Stands in for the profiler libraries' snapshot-list action that removes snapshots from the list.
namespace JetBrains.Common.SnapshotManagement.Actions;

public class RemoveFromListAction : RecentSnapshotActionBase
{
}
