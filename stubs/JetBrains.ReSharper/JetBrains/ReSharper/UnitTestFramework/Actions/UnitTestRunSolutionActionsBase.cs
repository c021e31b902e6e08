// Stands in for the IDE's action running all tests of the solution through a run host.
using JetBrains.Application.DataContext;
using JetBrains.ReSharper.UnitTestFramework.Criteria;
using JetBrains.ReSharper.UnitTestFramework.Execution.Launch;

namespace JetBrains.ReSharper.UnitTestFramework.Actions;

public abstract class UnitTestRunSolutionActionsBase : UnitTestRunFromContextAction
{
  protected override UnitTestElements? GetElements(IDataContext context) => new UnitTestElements(new ElementsCriterion(UnitTestLauncher.Instance.SolutionElements));
}
