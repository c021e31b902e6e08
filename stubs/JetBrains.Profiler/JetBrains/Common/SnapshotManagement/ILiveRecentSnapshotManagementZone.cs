// Stands in for the profiler libraries' zone of the live recent-snapshots list.
namespace JetBrains.Common.SnapshotManagement;

public interface ILiveRecentSnapshotManagementZone
{
}
