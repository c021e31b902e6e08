/*
 * Registers temporary-storage cleanup as a shell component created asynchronously on the primary
 * thread and marked for the live recent-snapshot management zone. It forwards lifetime, snapshot
 * settings and the recent-snapshots collection to the base without adding behavior.
 */
using JetBrains.Annotations;
using JetBrains.Application;
using JetBrains.Application.BuildScript.Application.Zones;
using JetBrains.Application.Parts;
using JetBrains.Common.SnapshotManagement;
using JetBrains.DotTrace.Features.ShellComponents.BothSides.Settings;
using JetBrains.Lifetimes;

namespace JetBrains.DotTrace.Ide.Core.Common.ShellComponents.SnapshotManagement
{
  [ShellComponent(Instantiation.ContainerAsyncPrimaryThread)]
  [ZoneMarker(typeof(ILiveRecentSnapshotManagementZone))]
  public class DotTraceIdeTempStorageCleanupComponent : TempStorageCleanup
  {
    public DotTraceIdeTempStorageCleanupComponent(Lifetime lifetime,
      [NotNull] IDotTraceSnapshotsSettingsProvider settingsProvider,
      [NotNull] IRecentSnapshotsCollection recentSnapshotsCollection)
      : base(lifetime, settingsProvider, recentSnapshotsCollection)
    {
    }
  }
}
