// Stands in for the coverage engine's workspace of the solution's unit test coverage.
using System;
using JetBrains.Collections.Viewable;
using JetBrains.DataFlow;
using JetBrains.dotCover.Workspace;

namespace JetBrains.dotCover.EntryPoints.Legacy.UnitTesting.Model.Interface.SolutionCoverage;

public interface ISolutionCoverageWorkspaceController
{
  ISource<IWorkspace> BoundToWorkspace { get; }

  bool TryExecuteWithWorkspace(Action<IWorkspace> action);
}
