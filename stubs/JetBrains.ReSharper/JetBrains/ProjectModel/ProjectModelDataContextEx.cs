// Stands in for the IDE's shortcuts to project model data in a user action's context.
using JetBrains.Application.DataContext;
using JetBrains.ProjectModel.DataContext;

namespace JetBrains.ProjectModel;

public static class ProjectModelDataContextEx
{
  public static ISolution? TryGetSolution(this IDataContext context) => context.GetData(ProjectModelDataConstants.SOLUTION);
}
