/*
 * Connects the protocol solution's two session-start calls to the VS mediator while the lifetime
 * is alive, running the mediator work on the mediator scheduler. When the lifetime ends, both
 * calls are rebound to handlers that throw, so callers get an error rather than reaching a
 * mediator that is gone.
 */
using System;
using System.Threading.Tasks;
using DPA.Core.Session;
using JetBrains.Collections.Viewable;
using JetBrains.Core;
using JetBrains.DPA.Protocol.Core;
using JetBrains.Lifetimes;
using JetBrains.Rd.Tasks;
using JetBrains.Util;
using JetBrains.Util.Concurrency.Threading;
using JetBrains.Util.Logging;

namespace JetBrains.DPA.Protocol.Backend.ControllerScope;

public class VsProcessListener
{
  private static readonly ILogger ourLogger = Logger.GetLogger<VsProcessListener>();

  public VsProcessListener(ISolutionStatistics solutionStatistics,
    SequentialScheduler mediatorScheduler, DpaProtocolSolution solution, VsMediator vsMediator, Lifetime lifetime)
  {
    lifetime.Bracket(() =>
    {
      // Returns at once after queuing, so the caller's reply arrives before the mediator has
      // started the VS session.
      solution.StartVsSession.SetAsync((_, vsSessionStart) =>
      {
        mediatorScheduler.Queue(() =>
        {
          vsMediator.StartVsSession(vsSessionStart);
        });
        return Task.FromResult(Unit.Instance);
      });
      solution.StartReSharperSession.SetAsync(async (lt, resharperSessionStart) =>
      {
        // Relays cancellation of the call's lifetime lt to the mediator; the flag is set through
        // the scheduler, so it changes on the same scheduler the mediator work runs on.
        var sessionAbortedProperty = new ViewableProperty<bool>();
        lt.OnTermination(() =>
        {
          mediatorScheduler.Queue(() =>
          {
            sessionAbortedProperty.Value = true;
          });
        });
        await lt.StartAsync(mediatorScheduler, () => vsMediator
          .StartReSharperSessionAsync(resharperSessionStart.ConfigurationInfo, resharperSessionStart.ProcessStartInfo,
            sessionAbortedProperty), TaskCreationOptions.None);
        return Unit.Instance;
      });
    }, () =>
    {
      // Termination action of the bracket: replaces both handlers once the lifetime ends.
      solution.StartVsSession.SetAsync((_, _) =>
      {
        throw new ApplicationException("No ProtocolMediator");
      });
      solution.StartReSharperSession.SetAsync((_, _) =>
      {
        throw new ApplicationException("No ProtocolMediator");
      });
    });
  }
}
