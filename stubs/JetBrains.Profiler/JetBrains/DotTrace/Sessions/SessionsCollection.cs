// Stands in for the profiler libraries' collection of profiling sessions: counts the sessions that run.
using JetBrains.Application;
using JetBrains.Common.Util.DataPipes;
using JetBrains.Lifetimes;

namespace JetBrains.DotTrace.Sessions;

[ShellComponent]
public class SessionsCollection : ISessionsCollection
{
  private readonly DataController<bool> myHasProfilingSession = new(false);
  private int myRunning;

  public IDataProvider<bool> HasProfilingSession => myHasProfilingSession;

  // A session counts as running while its lifetime lives.
  public void AddSession(Lifetime sessionLifetime) =>
    sessionLifetime.Bracket(() => myHasProfilingSession.Value = ++myRunning > 0,
      () => myHasProfilingSession.Value = --myRunning > 0);
}
