// Stands in for the IDE's toolset of the open solution; no build tool is chosen here.
using JetBrains.ProjectModel;
using JetBrains.ProjectModel.BuildTools;

namespace JetBrains.RdBackend.Common.Features.Toolset;

[SolutionComponent]
public class RiderSolutionToolset
{
  public IBuildTool? GetBuildTool() => null;
}
