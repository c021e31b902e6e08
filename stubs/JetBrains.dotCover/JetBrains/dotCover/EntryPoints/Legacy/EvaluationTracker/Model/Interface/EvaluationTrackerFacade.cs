// Stands in for the coverage engine's tracker of feature evaluation; nothing is tracked here.
using JetBrains.ProjectModel;

namespace JetBrains.dotCover.EntryPoints.Legacy.EvaluationTracker.Model.Interface;

[SolutionComponent]
public class EvaluationTrackerFacade : IEvaluationTrackerFacade
{
}
