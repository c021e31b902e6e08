// Stands in for the profiler libraries' zone of the snapshot features (views of an opened snapshot).
namespace JetBrains.DotTrace.Common.DalInterface.Zones;

public interface ISnapshotFeaturesZone
{
}
