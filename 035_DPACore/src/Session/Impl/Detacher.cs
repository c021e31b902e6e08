using System.Diagnostics;
using System.Threading;
using JetBrains.Annotations;
using JetBrains.Lifetimes;
using JetBrains.Util;
using JetBrains.Util.Logging;

namespace DPA.Core.Session.Impl
{
  /// <summary>
  /// Exposes a named manual-reset event that signals every profiling session of this process and
  /// session id to detach.
  /// </summary>
  [UsedImplicitly]
  public class Detacher : IDetacher
  {
    private readonly Lifetime myScopeLifetime;

    [CanBeNull] private readonly EventWaitHandle myEvent;

    public Detacher(Lifetime scopeLifetime, ControllerScope.MediatorSessionId sessionId)
    {
      myScopeLifetime = scopeLifetime;
      EventName = GetName(sessionId);
      // If creating the handle throws, the error is logged and myEvent stays null, so
      // Detach does nothing.
      myEvent = ourLogger.Catch(() =>
      {
        var eventWaitHandle = new EventWaitHandle(
          false,
          EventResetMode.ManualReset,
          EventName);
        // The handle is disposed when the scope ends.
        scopeLifetime.OnTermination(eventWaitHandle);
        return eventWaitHandle;
      });
      ourLogger.Verbose("{0}: `{1}`", nameof(EventName), EventName);
    }

    public static string GetName(ControllerScope.MediatorSessionId sessionId)
    {
      // The name includes the current process id, so only this process and session id map to the
      // same event.
      return string.Format("dpa.detach.{0}.{1}", Process.GetCurrentProcess().Id, sessionId);
    }

    public string EventName { get; }

    private static readonly ILogger ourLogger = Logger.GetLogger<Detacher>();

    /// <summary>
    /// Does nothing when no handle was created.
    /// </summary>
    public void Detach() =>
      myEvent?.Set();
  }
}
