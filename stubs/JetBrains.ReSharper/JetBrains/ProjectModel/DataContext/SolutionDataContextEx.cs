// Stands in for the host platform's data context made from a solution, as settings layers are chosen by.
using JetBrains.Application.DataContext;

namespace JetBrains.ProjectModel.DataContext;

public static class SolutionDataContextEx
{
  public static IDataContext ToDataContext(this ISolution solution) =>
    new DictionaryDataContext().With(ProjectModelDataConstants.SOLUTION, solution);
}
