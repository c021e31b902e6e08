/*
 * Holds the current processor facade in an observable property; SetFacade publishes a facade for a
 * lifetime and puts null back once that lifetime terminates.
 */
#nullable enable
using DPA.Core.ControllerScope;
using JetBrains.Collections.Viewable;
using JetBrains.Lifetimes;

namespace DPA.Core.SolutionComponents.DPA
{
  public class DpaProcessorFacadeProvider : IProcessorFacadeProvider
  {
    private readonly ViewableProperty<IProcessorFacade?> myProcessorFacade = new();
    public IReadonlyProperty<IProcessorFacade?> ProcessorFacade => myProcessorFacade;

    public void SetFacade(Lifetime lifetime, IProcessorFacade? facade)
    {
      lifetime.TryBracket(() => myProcessorFacade.Value = facade, () => myProcessorFacade.Value = null);
    }
  }
}
