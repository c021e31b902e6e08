// Stands in for the UI host core's main loop: keeps the process's main thread until a shutdown is requested or the process's lifetime ends.
using System.Threading;
using JetBrains.Application;
using JetBrains.Lifetimes;

namespace JetBrains.AvaloniaExternal.Core.Startup
{
  public class DispatcherRunner
  {
    private readonly Lifetime myLifetime;

    public DispatcherRunner(Lifetime lifetime, ApplicationShutdownRequests shutdownRequests) =>
      myLifetime = lifetime.Intersect(shutdownRequests.HostLifetime);

    public void Run()
    {
      using var ended = new ManualResetEventSlim();
      myLifetime.OnTermination(ended.Set);
      ended.Wait();
    }
  }
}
