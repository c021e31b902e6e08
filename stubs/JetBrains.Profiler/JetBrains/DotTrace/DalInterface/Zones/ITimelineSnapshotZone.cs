// Stands in for the profiler libraries' zone of timeline snapshots.
namespace JetBrains.DotTrace.DalInterface.Zones;

public interface ITimelineSnapshotZone
{
}
