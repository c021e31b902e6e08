/*
 * Registers the recent-snapshots collection as a shell component marked for the live
 * recent-snapshot management zone. It passes lifetime, threading, lazily created storage, snapshot
 * utilities and an optional application-active state straight to the base class without adding
 * behavior.
 */
using JetBrains.Annotations;
using JetBrains.Application;
using JetBrains.Application.BuildScript.Application.Zones;
using JetBrains.Application.Components;
using JetBrains.Application.Parts;
using JetBrains.Application.Threading;
using JetBrains.Application.UI.Components;
using JetBrains.Common.SnapshotManagement;
using JetBrains.Lifetimes;

namespace JetBrains.DotTrace.Ide.Core.Common.ShellComponents.SnapshotManagement
{
  [ShellComponent(Instantiation.ContainerAsyncAnyThreadSafe)]
  [ZoneMarker(typeof(ILiveRecentSnapshotManagementZone))]
  public class DotTraceIdeRecentSnapshotsCollection : RecentSnapshotsCollection
  {
    public DotTraceIdeRecentSnapshotsCollection(Lifetime lifetime,
      [NotNull] IThreading threading,
      [NotNull] ILazy<RecentSnapshotsStorage> snapshotsStorage,
      [NotNull] ISnapshotUtils snapshotUtils,
      [CanBeNull] IIsApplicationActiveState applicationActiveState = null)
      : base(lifetime, threading, snapshotsStorage, snapshotUtils, applicationActiveState)
    {
    }
  }
}
