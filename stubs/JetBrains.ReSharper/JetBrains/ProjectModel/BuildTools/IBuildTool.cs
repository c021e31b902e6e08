// Stands in for the IDE's build tool (MSBuild) of a solution: the folder it lives in.
using JetBrains.Util;

namespace JetBrains.ProjectModel.BuildTools;

public interface IBuildTool
{
  VirtualFileSystemPath Directory { get; }
  Version2 Version { get; }
}
