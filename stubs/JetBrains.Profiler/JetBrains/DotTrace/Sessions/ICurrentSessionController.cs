// Stands in for the profiler libraries' controller of the current profiling session: its data and the snapshots it receives.
using JetBrains.Collections.Viewable;
using JetBrains.Common.SnapshotManagement;
using JetBrains.Profiler.Profile;
using JetBrains.Util;

namespace JetBrains.DotTrace.Sessions;

public interface ICurrentSessionController
{
  // Null until the session is created.
  IProfilingSession Data { get; }
  ISignal<IProfilingSession> SessionCreated { get; }
  ISignal<Pair<IRecentSnapshot, ProfileeProcessInfo>> SnapshotDone { get; }
}
