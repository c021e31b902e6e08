// Stands in for the IDE backend's manager of the open solution: the program that plays the IDE sets it.
using JetBrains.Application;
using JetBrains.ProjectModel;

namespace JetBrains.RdBackend.Common.Features.ProjectModel;

[ShellComponent]
public class RiderSolutionManager
{
  /// <summary>Null while no solution is open.</summary>
  public ISolution? CurrentSolution { get; set; }
}
