// Stands in for the profiler libraries' reason a snapshot was opened, kept for usage statistics; a reason may be missing (null).
namespace JetBrains.Common.SnapshotManagement.Statistics;

public sealed class SnapshotOpenReason
{
  public static readonly SnapshotOpenReason Unknown = new(nameof(Unknown));
  public static readonly SnapshotOpenReason AfterProfiling = new(nameof(AfterProfiling));
  public static readonly SnapshotOpenReason FromList = new(nameof(FromList));
  public static readonly SnapshotOpenReason Rider = new(nameof(Rider));
  public static readonly SnapshotOpenReason RiderOpenFromController = new(nameof(RiderOpenFromController));
  public static readonly SnapshotOpenReason RiderOpenDialog = new(nameof(RiderOpenDialog));
  public static readonly SnapshotOpenReason RiderSnapshotList = new(nameof(RiderSnapshotList));

  private readonly string myName;

  private SnapshotOpenReason(string name) => myName = name;

  public override string ToString() => myName;
}
