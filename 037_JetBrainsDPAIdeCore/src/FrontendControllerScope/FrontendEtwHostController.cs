/*
 * Connects the ETW host controller to the backend protocol. The host-running flag flows into the
 * protocol solution, and each HostDetached signal starts DetachAsync without awaiting it.
 */
using DPA.Core.DataCollector;
using DPA.Core.DataCollector.Etw;
using JetBrains.Annotations;
using JetBrains.DPA.Protocol.Core;
using JetBrains.Lifetimes;
using JetBrains.Platform.RdFramework.Util;
using JetBrains.Util.Concurrency.Threading;

namespace JetBrains.DPA.Ide.Core.FrontendControllerScope
{
  public class FrontendEtwHostController
  {
    public FrontendEtwHostController(
      IEtwHostController hostController,
      [NotNull] SequentialScheduler scheduler,
      [NotNull] DpaProtocolSolution solution,
      Lifetime lifetime
    )
    {
      hostController.IsHostRunning.FlowInto(lifetime, solution.HostIsRunning);
      solution.HostDetached.Advise(lifetime, p => hostController.DetachAsync());
    }
  }
}
