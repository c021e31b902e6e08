/*
 * Publishes the active processor facade as a viewable property, set while the given lifetime is
 * alive and cleared when it ends.
 */
using DPA.Core.ControllerScope;
using JetBrains.Collections.Viewable;
using JetBrains.Lifetimes;

namespace DPA.Monitoring.Services
{
  public class MonitoringProcessorFacadeProvider : IProcessorFacadeProvider
  {
    private readonly ViewableProperty<IProcessorFacade> myProcessorFacade = new ViewableProperty<IProcessorFacade>();
    public IReadonlyProperty<IProcessorFacade> ProcessorFacade => myProcessorFacade;

    public void SetFacade(Lifetime lifetime, IProcessorFacade facade)
    {
      // Subscribers see null after the lifetime terminates.
      lifetime.TryBracket<IProcessorFacade>(() => myProcessorFacade.Value = facade, () => myProcessorFacade.Value = null, false);
    }
  }
}
