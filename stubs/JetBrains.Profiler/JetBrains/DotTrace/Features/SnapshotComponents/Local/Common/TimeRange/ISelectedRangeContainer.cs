// Stands in for the profiler libraries' snapshot component that holds the time range selected in a timeline snapshot.
using JetBrains.Common.Util.DataPipes;

namespace JetBrains.DotTrace.Features.SnapshotComponents.Local.Common.TimeRange;

public interface ISelectedRangeContainer
{
  IDataProvider<bool> HasSelectedRange { get; }
}
