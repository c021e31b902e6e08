using System;
using JetBrains.Lifetimes;
using JetBrains.Util;

namespace Mono.Debugging.Client
{
  /// <summary>
  /// This cookie used to subscribe for Session.Continue method invocation only.
  /// This cookie could not represent real "Session is continued state" due to
  /// 1) internal Session.Continue method invocation
  /// 2) Session.Continue method is async. It could take a while till actually continue runtime execution
  /// </summary>
  public readonly struct SessionContinueCalledCookie : IDisposable
  {
    private readonly ILogger myLogger;
    private readonly LifetimeDefinition myLifetimeDefinition;

    /// <summary>
    /// The action runs at most once, on the first Continue call, because the nested lifetime ends
    /// right after it.
    /// </summary>
    public SessionContinueCalledCookie(ILogger logger, IDebuggerSession session, Lifetime lf, Action action)
    {
      myLogger = logger;
      var lifetimeDef = myLifetimeDefinition = lf.CreateNested();
      session.AfterContinueCalled.Advise(
        lifetimeDef.Lifetime,
        _ =>
        {
          logger.Trace("Continue called");
          action();
          lifetimeDef.Terminate();
        }
      );
      logger.Trace("SessionContinueCalledCookie created");
    }

    public void Dispose()
    {
      myLogger.Trace("SessionContinueCalledCookie dispose started");
      // The subscription ends either after Continue was called or when the outer lifetime ends;
      // either way Dispose returns quietly.
      if (!myLifetimeDefinition.Lifetime.IsAlive)
        return;

      myLifetimeDefinition.Terminate();

      // Reaching here means Continue was not called while the cookie was alive, so Dispose ends
      // the subscription and then throws.
      throw new InvalidOperationException(
        "Continue was not called within SessionContinueCalledCookie call");
    }
  }
}
