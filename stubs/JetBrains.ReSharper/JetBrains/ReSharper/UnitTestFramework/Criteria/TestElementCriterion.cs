// Stands in for the IDE's criterion of tests given by their ids.
using System.Collections.Generic;
using System.Linq;
using JetBrains.ReSharper.UnitTestFramework.Elements;
using JetBrains.Util.dataStructures.TypedIntrinsics;

namespace JetBrains.ReSharper.UnitTestFramework.Criteria;

public sealed class TestElementCriterion : IUnitTestElementCriterion
{
  private readonly HashSet<Int32<IUnitTestElement>> myIds;

  private TestElementCriterion(IEnumerable<Int32<IUnitTestElement>> ids) => myIds = ids.ToHashSet();

  public static TestElementCriterion From(IEnumerable<Int32<IUnitTestElement>> ids) => new(ids);

  public bool Matches(IUnitTestElement element) => myIds.Contains(new Int32<IUnitTestElement>(element.Id));
}
