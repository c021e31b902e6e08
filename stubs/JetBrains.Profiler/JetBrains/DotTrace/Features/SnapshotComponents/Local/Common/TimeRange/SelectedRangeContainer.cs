// Stands in for the profiler libraries' default holder of the selected time range, which a host may hide with its own.
namespace JetBrains.DotTrace.Features.SnapshotComponents.Local.Common.TimeRange;

public class SelectedRangeContainer
{
}
