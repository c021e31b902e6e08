// Stands in for the IDE's tests picked for a run, by a criterion.
using System.Collections.Generic;
using System.Linq;
using JetBrains.ReSharper.UnitTestFramework.Criteria;
using JetBrains.ReSharper.UnitTestFramework.Elements;
using JetBrains.Util.dataStructures.TypedIntrinsics;

namespace JetBrains.ReSharper.UnitTestFramework.Execution.Launch;

public sealed class UnitTestElements
{
  public UnitTestElements(IUnitTestElementCriterion criterion) => Criterion = criterion;

  /// <summary>Tests that run even where they are normally left out (explicit tests).</summary>
  public UnitTestElements(IUnitTestElementCriterion criterion, IEnumerable<Int32<IUnitTestElement>> explicitElements) : this(criterion) =>
    ExplicitElements = explicitElements.ToList();

  public IUnitTestElementCriterion Criterion { get; }

  public IReadOnlyList<Int32<IUnitTestElement>> ExplicitElements { get; } = new List<Int32<IUnitTestElement>>();
}
