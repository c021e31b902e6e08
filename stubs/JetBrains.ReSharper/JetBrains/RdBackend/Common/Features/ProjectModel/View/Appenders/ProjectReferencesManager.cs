// Stands in for the IDE's manager of a project's reference folders in the solution explorer.
using JetBrains.Util.Dotnet.TargetFrameworkIds;

namespace JetBrains.RdBackend.Common.Features.ProjectModel.View.Appenders;

public abstract class ProjectReferencesManager
{
  /// <summary>The folder of the given kind for the target framework, when the project shows one.</summary>
  public abstract T? GetFolderMark<T>(TargetFrameworkId targetFrameworkId) where T : class;
}
