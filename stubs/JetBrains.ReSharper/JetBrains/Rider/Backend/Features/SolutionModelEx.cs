// Stands in for the IDE backend's access to the protocol model of the solution it has open.
using JetBrains.Rider.Model;

namespace JetBrains.Rider.Backend.Features
{
  public static class SolutionModelEx
  {
    public static Solution GetCurrentSolution(this JetBrains.Rider.Model.SolutionModel solutionModel) => solutionModel.CurrentSolution;

    public static Solution? TryGetCurrentSolution(this JetBrains.Rider.Model.SolutionModel solutionModel) => solutionModel.CurrentSolution;
  }
}
