// Stands in for the IDE's keys of project model data in a user action's context.
using JetBrains.Application.DataContext;

namespace JetBrains.ProjectModel.DataContext;

public static class ProjectModelDataConstants
{
  public static readonly DataConstant<ISolution> SOLUTION = new("SOLUTION");
}
