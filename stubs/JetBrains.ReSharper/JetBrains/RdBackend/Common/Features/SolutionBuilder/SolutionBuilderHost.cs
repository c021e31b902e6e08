// Stands in for the IDE's build tool window in the frontend; counts how often it was shown.
using JetBrains.ProjectModel;

namespace JetBrains.RdBackend.Common.Features.SolutionBuilder;

[SolutionComponent]
public class SolutionBuilderHost : ISolutionBuilderHost
{
  public int Shown { get; private set; }

  public void ShowToolWindow(bool activate) => Shown++;
}
