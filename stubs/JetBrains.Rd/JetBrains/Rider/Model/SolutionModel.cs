// Stands in for the IDE's protocol root of the open solutions: the solution model that plug-ins extend.
using JetBrains.Rd.Base;

namespace JetBrains.Rider.Model
{
  public class SolutionModel : RdExtBase
  {
    public SolutionModel(Solution currentSolution) => CurrentSolution = currentSolution;

    public Solution CurrentSolution { get; }

    public Solution? TryGetCurrentSolution() => CurrentSolution;
  }
}
