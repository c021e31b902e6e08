// Stands in for the profiler libraries' helpers over snapshot files.
namespace JetBrains.Common.SnapshotManagement;

public interface ISnapshotUtils
{
}
