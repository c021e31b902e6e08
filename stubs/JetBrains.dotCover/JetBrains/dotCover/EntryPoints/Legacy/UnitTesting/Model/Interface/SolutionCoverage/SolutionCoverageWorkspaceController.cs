// Stands in for the coverage engine's workspace of the solution's unit test coverage, bound when the engine opens one.
using System;
using JetBrains.Collections.Viewable;
using JetBrains.dotCover.Workspace;
using JetBrains.ProjectModel;

namespace JetBrains.dotCover.EntryPoints.Legacy.UnitTesting.Model.Interface.SolutionCoverage;

[SolutionComponent]
public class SolutionCoverageWorkspaceController : ISolutionCoverageWorkspaceController
{
  private readonly Signal<IWorkspace> myBound = new();
  private IWorkspace? myWorkspace;

  public ISource<IWorkspace> BoundToWorkspace => myBound;

  public void Bind(IWorkspace workspace)
  {
    myWorkspace = workspace;
    myBound.Fire(workspace);
  }

  public bool TryExecuteWithWorkspace(Action<IWorkspace> action)
  {
    if (myWorkspace == null) return false;
    action(myWorkspace);
    return true;
  }
}
