// Stands in for the IDE's build tool (MSBuild) of a solution.
using JetBrains.Util;

namespace JetBrains.ProjectModel.BuildTools;

public interface IBuildTool
{
  Version2 Version { get; }
}
