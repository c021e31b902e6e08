// Stands in for the IDE's protocol models of the open solution.
using JetBrains.Rider.Model;

namespace JetBrains.Rider.Backend.Features;

public class SolutionModel
{
  private readonly Solution mySolution = new();

  public Solution GetCurrentSolution() => mySolution;

  public Solution? TryGetCurrentSolution() => mySolution;
}
