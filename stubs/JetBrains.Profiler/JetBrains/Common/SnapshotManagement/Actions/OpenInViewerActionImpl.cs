// Stands in for the profiler libraries' snapshot-list action that opens a snapshot in a viewer.
namespace JetBrains.Common.SnapshotManagement.Actions;

public class OpenInViewerActionImpl : RecentSnapshotActionBase
{
}
