// Stands in for the IDE's components of the solution of a user action's context.
using JetBrains.ProjectModel;
using JetBrains.ProjectModel.DataContext;

namespace JetBrains.Application.DataContext;

public static class DataContextComponentEx
{
  public static T? TryGetComponent<T>(this IDataContext context) where T : class => context.GetData(ProjectModelDataConstants.SOLUTION)?.TryGetComponent<T>();

  public static T GetComponent<T>(this IDataContext context) where T : class => context.GetData(ProjectModelDataConstants.SOLUTION)!.GetComponent<T>();
}
