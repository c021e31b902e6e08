// Stands in for the IDE's extension point that decides whether a changed project item reloads its project.
using JetBrains.ProjectModel;

namespace JetBrains.DocumentManagers.Transactions.ProjectHostActions;

public interface IReloadProjectOnChangePolicy
{
  bool ShouldReload(IProjectItem projectItem);
}
