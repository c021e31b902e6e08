// Stands in for the IDE's criterion of a fixed set of tests.
using System.Collections.Generic;
using System.Linq;
using JetBrains.ReSharper.UnitTestFramework.Elements;

namespace JetBrains.ReSharper.UnitTestFramework.Criteria;

public sealed class ElementsCriterion : IUnitTestElementCriterion
{
  private readonly HashSet<IUnitTestElement> myElements;

  public ElementsCriterion(IEnumerable<IUnitTestElement> elements) => myElements = elements.ToHashSet();

  public bool Matches(IUnitTestElement element) => myElements.Contains(element);
}
