// Stands in for the IDE's protocol models of the open solution.
using JetBrains.ProjectModel;
using JetBrains.ReSharper.Feature.Services.Protocol;
using JetBrains.Rider.Model;

namespace JetBrains.Rider.Backend.Features;

public class SolutionModel
{
  private readonly ISolution mySolution;

  public SolutionModel(ISolution solution) => mySolution = solution;

  public Solution GetCurrentSolution() => mySolution.GetProtocolSolution();

  public Solution? TryGetCurrentSolution() => mySolution.GetProtocolSolution();
}
