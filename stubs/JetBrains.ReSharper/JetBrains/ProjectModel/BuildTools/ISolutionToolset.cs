// Stands in for the IDE's toolset of a solution: the build tool and .NET toolset it builds with, when found.

namespace JetBrains.ProjectModel.BuildTools;

public interface ISolutionToolset
{
  IBuildTool? GetBuildTool();

  DotNetCoreToolset? GetDotNetCoreToolset();
}
