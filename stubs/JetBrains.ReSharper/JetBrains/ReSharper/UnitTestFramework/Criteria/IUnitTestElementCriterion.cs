// Stands in for the IDE's rule picking the tests of a session.
using JetBrains.ReSharper.UnitTestFramework.Elements;

namespace JetBrains.ReSharper.UnitTestFramework.Criteria;

public interface IUnitTestElementCriterion
{
  bool Matches(IUnitTestElement element);
}
