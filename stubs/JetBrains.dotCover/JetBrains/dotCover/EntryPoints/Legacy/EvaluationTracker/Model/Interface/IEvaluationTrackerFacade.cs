// Stands in for the coverage engine's tracker of feature evaluation.

namespace JetBrains.dotCover.EntryPoints.Legacy.EvaluationTracker.Model.Interface;

public interface IEvaluationTrackerFacade
{
}
