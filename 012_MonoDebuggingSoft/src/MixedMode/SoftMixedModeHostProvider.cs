/*
 * Registers, for soft debugger sessions, a provider that builds the debuggee runtime's mixed-mode
 * host from the session and a sublogger named after that host.
 */
using JetBrains.Util;
using Mono.Debugging.Autofac;
using Mono.Debugging.Client.MixedMode;

namespace Mono.Debugging.Soft.MixedMode
{
  [DebuggerSessionComponent(typeof(SoftDebuggerType))]
  public class SoftMixedModeHostProvider : MixedModeHostProvider
  {
    private SoftDebuggerSession mySession;

    public SoftMixedModeHostProvider(SoftDebuggerSession session,
      IMixedModeDebuggerWorkerOptions options) : base(options)
    {
      mySession = session;
    }

    protected override IMixedModeHost GetHostForDebuggeeRuntime()
    {
      return new SoftMixedModeHost(mySession, mySession.Logger.GetSublogger("SoftMixedModeHost"));
    }
  }
}
