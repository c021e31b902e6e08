// Stands in for the profiler libraries' session controller that lives with a lifetime (a unit-test launch); its session starts
// when the run's configuration is set.
using JetBrains.Collections.Viewable;
using JetBrains.Common.SnapshotManagement;
using JetBrains.Lifetimes;
using JetBrains.Profiler.Configuration;
using JetBrains.Profiler.Profile;
using JetBrains.Util;

namespace JetBrains.DotTrace.Sessions;

public class LifetimeControlled : ICurrentSessionController
{
  private readonly CurrentSessionTracker myTracker;

  public LifetimeControlled(Lifetime lifetime, CurrentSessionTracker tracker) => myTracker = tracker;

  public IProfilingSession Data => myTracker.Data;
  public ISignal<IProfilingSession> SessionCreated => myTracker.SessionCreated;
  public ISignal<Pair<IRecentSnapshot, ProfileeProcessInfo>> SnapshotDone => myTracker.SnapshotDone;

  public void SetProfileConfiguration(ProfileConfiguration configuration) => myTracker.StartSession(configuration);
}
