// Stands in for the profiler libraries' default holder of the visible time range, which a host may hide with its own.
namespace JetBrains.DotTrace.Features.SnapshotComponents.Local.Timeline.Viewports;

public class VisibleRangeContainer
{
}
