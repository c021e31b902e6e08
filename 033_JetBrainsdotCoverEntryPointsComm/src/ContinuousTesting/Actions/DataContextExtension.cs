/*
 * Adds an IDataContext extension that looks up the continuous testing controller registered on the
 * context's solution.
 */
using JetBrains.Application.DataContext;
using JetBrains.dotCover.EntryPoints.Legacy.UnitTesting.Model.Interface.ContinuousTesting;
using JetBrains.dotCover.EntryPoints.Legacy.SolutionCoverage;
using JetBrains.ProjectModel;

namespace JetBrains.dotCover.EntryPoints.Common.ContinuousTesting.Actions
{
  internal static class DataContextExtension
  {
    public static IContinuousTestingController TryGetContinuousTestingController(this IDataContext contex)
    {
      var solution = contex.TryGetSolution();
      // The null-conditional call makes a context without a solution yield null instead of
      // throwing.
      return solution?.TryGetComponent<IContinuousTestingController>();
    }
  }
}
