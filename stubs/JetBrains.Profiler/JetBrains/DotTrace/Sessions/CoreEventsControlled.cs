// Stands in for the profiler libraries' session controller whose session starts when the profiling run starts.
using JetBrains.Collections.Viewable;
using JetBrains.Common.SnapshotManagement;
using JetBrains.Profiler.Configuration;
using JetBrains.Profiler.Profile;
using JetBrains.Util;

namespace JetBrains.DotTrace.Sessions;

public class CoreEventsControlled : ICurrentSessionController
{
  private readonly CurrentSessionTracker myTracker;
  private readonly ProfileConfiguration myConfiguration;

  public CoreEventsControlled(CurrentSessionTracker tracker, ProfileConfiguration configuration)
  {
    myTracker = tracker;
    myConfiguration = configuration;
  }

  public IProfilingSession Data => myTracker.Data;
  public ISignal<IProfilingSession> SessionCreated => myTracker.SessionCreated;
  public ISignal<Pair<IRecentSnapshot, ProfileeProcessInfo>> SnapshotDone => myTracker.SnapshotDone;

  public void StartNewSession() => myTracker.StartSession(myConfiguration);
}
