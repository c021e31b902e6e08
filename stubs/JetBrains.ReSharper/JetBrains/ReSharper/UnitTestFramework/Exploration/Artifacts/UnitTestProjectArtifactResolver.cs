// Stands in for the IDE's resolver of a test project's build output: stand-in projects have only their usual output, no alternative one.
using JetBrains.ProjectModel;
using JetBrains.Util;
using JetBrains.Util.Dotnet.TargetFrameworkIds;

namespace JetBrains.ReSharper.UnitTestFramework.Exploration.Artifacts;

[SolutionComponent]
public class UnitTestProjectArtifactResolver : IUnitTestProjectArtifactResolver
{
  public bool TryGetOnlyAlternativeArtifactFilePath(IProject project, TargetFrameworkId targetFrameworkId, out FileSystemPath path)
  {
    path = null!;
    return false;
  }
}
