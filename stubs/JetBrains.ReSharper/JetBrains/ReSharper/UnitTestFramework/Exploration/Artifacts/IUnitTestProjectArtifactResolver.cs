// Stands in for the IDE's resolver of a test project's build output.
using JetBrains.ProjectModel;
using JetBrains.Util;
using JetBrains.Util.Dotnet.TargetFrameworkIds;

namespace JetBrains.ReSharper.UnitTestFramework.Exploration.Artifacts;

public interface IUnitTestProjectArtifactResolver
{
  bool TryGetOnlyAlternativeArtifactFilePath(IProject project, TargetFrameworkId targetFrameworkId, out FileSystemPath path);
}
