// Stands in for the profiler libraries' snapshot component that holds the time range visible in a timeline snapshot.
namespace JetBrains.DotTrace.Features.SnapshotComponents.Local.Timeline.Viewports;

public interface IVisibleRangeContainer
{
}
