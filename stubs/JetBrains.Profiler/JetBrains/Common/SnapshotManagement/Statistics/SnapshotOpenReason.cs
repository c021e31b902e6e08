// Stands in for the profiler libraries' reason a snapshot was opened, kept for usage statistics.
namespace JetBrains.Common.SnapshotManagement.Statistics;

public enum SnapshotOpenReason
{
  Unknown,
  AfterProfiling,
  FromList,
  Rider,
  RiderOpenFromController,
  RiderOpenDialog,
  RiderSnapshotList
}
