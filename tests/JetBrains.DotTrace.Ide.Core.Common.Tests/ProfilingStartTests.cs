/*
 * Checks when ICanStartProfiling allows a start: with no session, not while a session added to
 * SessionsCollection is alive, again once that session's lifetime ends, and not after the facade
 * is told to forbid starting.
 */
using JetBrains.DotTrace.Ide.Core.Common.Interfaces;
using JetBrains.DotTrace.Sessions;
using JetBrains.Lifetimes;

namespace JetBrains.DotTrace.Ide.Core.Common.Tests;

public class ProfilingStartTests
{
  [Fact]
  public void ProfilingCanStartOnlyWithoutARunningSessionAndWhileTheHostAllowsIt()
  {
    using var ide = new ProfilerIde();
    ide.Start();
    var canStart = ide.Shell.GetComponent<ICanStartProfiling>();
    Assert.True(canStart.CanStart());

    using (var session = new LifetimeDefinition())
    {
      ide.Shell.GetComponent<SessionsCollection>().AddSession(session.Lifetime);
      Assert.False(canStart.CanStart());
    }
    // Leaving the using block terminates the session's lifetime, and starting is allowed again.
    Assert.True(canStart.CanStart());

    ide.Shell.GetComponent<ICanStartProfilingFacade>().SetCanStart(false);
    Assert.False(canStart.CanStart());
  }
}
