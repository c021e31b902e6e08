/*
 * Base for presenters that need the solution's Roslyn frontend model. The constructor fetches the
 * model once, and subclasses queue work onto its protocol scheduler.
 */
using JetBrains.Diagnostics;
using JetBrains.Lifetimes;
using JetBrains.Rd.Base;
using JetBrains.Rider.Backend.Features;
using JetBrains.Rider.Model;

namespace JetBrains.Rider.Roslyn.Host.Presenters.Base
{
  public abstract class BasePresenter
  {
    protected readonly RoslynFrontendModel FrontendModel;

    protected BasePresenter(SolutionModel solutionModel)
    {
      FrontendModel = solutionModel.GetCurrentSolution().GetRoslynFrontendModel();
    }

    protected void QueueInRdScheduler(System.Action action)
    {
      // Throws through NotNull if the model has no bound protocol. Otherwise the action is queued
      // rather than run inline.
      FrontendModel.TryGetProto()
        .NotNull("FrontendModel.TryGetProto()")
        .Scheduler
        .Queue(action);
    }
  }
}
