/*
 * Fires the solution's HostDetached signal when either of two running flags turns false: the
 * solution's HostIsRunning property or the ETW host controller's IsHostRunning. Both subscriptions
 * end with the given lifetime.
 */
using DPA.Core.DataCollector;
using DPA.Core.DataCollector.Etw;
using JetBrains.Annotations;
using JetBrains.Collections.Viewable;
using JetBrains.DPA.Protocol.Core;
using JetBrains.Lifetimes;
using JetBrains.Util.Concurrency.Threading;

namespace JetBrains.DPA.Protocol.Backend.ControllerScope
{
  [UsedImplicitly]
  public class BackendDpaEtwHostStatusSetter
  {
    public BackendDpaEtwHostStatusSetter(DpaProtocolSolution dpaProtocolSolution,
      IEtwHostController etwHostController,
      SequentialScheduler scheduler,
      Lifetime lifetime)
    {
      dpaProtocolSolution.HostIsRunning.Advise(lifetime,
        isRunning =>
        {
          // Only false values matter; true values are ignored.
          if (!isRunning)
          {
            dpaProtocolSolution.HostDetached.Fire();
          }
        });
      
      ((IHostController)etwHostController).IsHostRunning.Advise(lifetime,
        IsRunning =>
        {
          // Each source fires HostDetached on its own, so a stop reported by both sources fires it
          // twice.
          if (!IsRunning)
          {
            dpaProtocolSolution.HostDetached.Fire();
          }
        });
    }
  }
}
