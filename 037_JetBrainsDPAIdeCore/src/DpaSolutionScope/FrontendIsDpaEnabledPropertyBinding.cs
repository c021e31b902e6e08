/*
 * Forwards the IDE's DPA-enabled flag to the backend protocol. Each change is queued on the
 * backend protocol scheduler instead of being written from the notifying callback.
 */
using JetBrains.DPA.Ide.Core.FrontendControllerScope;
using JetBrains.DPA.Ide.Core.SolutionComponents;
using JetBrains.DPA.Protocol.Core;
using JetBrains.Lifetimes;

namespace JetBrains.DPA.Ide.Core.DpaSolutionScope
{
  public class FrontendIsDpaEnabledPropertyBinding
  {
    public FrontendIsDpaEnabledPropertyBinding(Lifetime lifetime, IsIdeDpaEnabledComponent isIdeDpaEnabledComponent, DpaProtocolSolution dpaProtocolSolution, DpaBackendProtocolScheduler scheduler)
    {
      isIdeDpaEnabledComponent.IsEnabled.Advise(lifetime, v => { scheduler.Queue(() => dpaProtocolSolution.DpaEnabled.Value = v); });
    }
  }
}
