/*
 * Forwards each session start error reason from the core session signals to the solution's
 * SessionAbortedNotification for as long as the lifetime lives.
 */
using DPA.Core.DataCollector;
using DPA.Core.Processing;
using JetBrains.DPA.Protocol.Core;
using JetBrains.Lifetimes;

#nullable enable

namespace JetBrains.DPA.Protocol.Backend.ControllerScope
{
  public class BackendSessionAbortedNotification
  {
    public BackendSessionAbortedNotification(ISessionSignals sessionSignals, DpaProtocolSolution dpaProtocolSolution, Lifetime lifetime)
    {
      sessionSignals.SessionStartErrorSignal.Advise(lifetime, (reason) => dpaProtocolSolution.SessionAbortedNotification.Fire(reason));
    }

  }
}
