// Stands in for the profiler libraries' cleanup of the temporary snapshot storage, by age and by total size.
using System;
using System.Linq;
using JetBrains.DotTrace.Features.ShellComponents.BothSides.Settings;
using JetBrains.Lifetimes;

namespace JetBrains.Common.SnapshotManagement;

public class TempStorageCleanup
{
  private const long BytesInGigabyte = 1L << 30;
  private readonly IDotTraceSnapshotsSettingsProvider mySettings;
  private readonly IRecentSnapshotsCollection mySnapshots;

  public TempStorageCleanup(Lifetime lifetime, IDotTraceSnapshotsSettingsProvider settingsProvider,
    IRecentSnapshotsCollection recentSnapshotsCollection)
  {
    mySettings = settingsProvider;
    mySnapshots = recentSnapshotsCollection;
    // Runs at start and again whenever a cleanup setting changes.
    settingsProvider.IsAutoCleanupByDateEnabled.Change.Advise(lifetime, _ => Cleanup());
    settingsProvider.CleanupByDateThreshold.Change.Advise(lifetime, _ => Cleanup());
    settingsProvider.IsAutoCleanupBySizeEnabled.Change.Advise(lifetime, _ => Cleanup());
    settingsProvider.CleanupBySizeThreshold.Change.Advise(lifetime, _ => Cleanup());
  }

  public void Cleanup()
  {
    // Newest first: the size limit keeps the newest snapshots.
    var temporary = mySnapshots.Snapshots.Where(s => s.IsTemporary.Value)
      .OrderByDescending(s => s.LastAccessDate.Value).ToList();
    var oldestKept = DateTime.Now - TimeSpan.FromDays(mySettings.CleanupByDateThreshold.Value);
    var sizeLimit = mySettings.CleanupBySizeThreshold.Value * BytesInGigabyte;
    long total = 0;
    foreach (var snapshot in temporary)
    {
      total += snapshot.Size.Value;
      var tooOld = mySettings.IsAutoCleanupByDateEnabled.Value && snapshot.LastAccessDate.Value < oldestKept;
      var tooBig = mySettings.IsAutoCleanupBySizeEnabled.Value && total > sizeLimit;
      if (tooOld || tooBig)
      {
        mySnapshots.TryRemoveSnapshot(snapshot, true, false);
        total -= snapshot.Size.Value;
      }
    }
  }
}
