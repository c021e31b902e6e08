// Stands in for the UI host core's main loop: keeps the process's main thread, running Avalonia's dispatcher when Avalonia is set up, until a shutdown is requested or the process's lifetime ends.
using System.Threading;
using Avalonia.Threading;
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
      if (global::Avalonia.Application.Current != null)
      {
        using var cancellation = new CancellationTokenSource();
        myLifetime.OnTermination(() => Dispatcher.UIThread.Post(cancellation.Cancel));
        Dispatcher.UIThread.MainLoop(cancellation.Token);
        return;
      }
      using var ended = new ManualResetEventSlim();
      myLifetime.OnTermination(ended.Set);
      ended.Wait();
    }
  }
}
