// Stands in for the IDE backend's access to an open solution's protocol model.
using System.Runtime.CompilerServices;
using JetBrains.ProjectModel;
using JetBrains.Rider.Model;

namespace JetBrains.ReSharper.Feature.Services.Protocol;

public static class ProtocolSolutionEx
{
  private static readonly ConditionalWeakTable<ISolution, Solution> ourModels = new();

  /// <summary>
  /// One model per solution, for as long as the solution lives; whoever plays the frontend binds it.
  /// </summary>
  public static Solution GetProtocolSolution(this ISolution solution) => ourModels.GetValue(solution, _ => new Solution());
}
