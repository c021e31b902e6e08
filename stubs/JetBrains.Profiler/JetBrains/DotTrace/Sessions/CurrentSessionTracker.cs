// Stands in for the profiler libraries' tracker of one profiling session: its folder, its data and the snapshots it gets.
using JetBrains.Collections.Viewable;
using JetBrains.Common.SnapshotManagement;
using JetBrains.Profiler.Configuration;
using JetBrains.Profiler.Profile;
using JetBrains.Util;

namespace JetBrains.DotTrace.Sessions;

public class CurrentSessionTracker
{
  public CurrentSessionTracker(FileSystemPath sessionFolder) => SessionFolder = sessionFolder;

  public FileSystemPath SessionFolder { get; }
  public IProfilingSession Data { get; private set; }
  public Signal<IProfilingSession> SessionCreated { get; } = new();
  public Signal<Pair<IRecentSnapshot, ProfileeProcessInfo>> SnapshotDone { get; } = new();

  public void StartSession(ProfileConfiguration configuration)
  {
    Data = new Session(configuration);
    SessionCreated.Fire(Data);
  }

  private sealed record Session(ProfileConfiguration Configuration) : IProfilingSession;
}
