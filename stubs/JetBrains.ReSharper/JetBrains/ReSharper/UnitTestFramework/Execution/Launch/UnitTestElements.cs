// Stands in for the IDE's tests picked for a run, by a criterion.
using JetBrains.ReSharper.UnitTestFramework.Criteria;

namespace JetBrains.ReSharper.UnitTestFramework.Execution.Launch;

public sealed class UnitTestElements
{
  public UnitTestElements(IUnitTestElementCriterion criterion) => Criterion = criterion;

  public IUnitTestElementCriterion Criterion { get; }
}
