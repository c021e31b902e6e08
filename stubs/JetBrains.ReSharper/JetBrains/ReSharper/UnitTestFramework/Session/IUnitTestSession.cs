// Stands in for the IDE's unit test session: its tests, and whether it is the continuous testing one.
using JetBrains.DataFlow;
using JetBrains.ReSharper.UnitTestFramework.Criteria;
using JetBrains.ReSharper.UnitTestFramework.Elements;

namespace JetBrains.ReSharper.UnitTestFramework.Session;

public interface IUnitTestSession
{
  System.Guid Id { get; }

  string Title { get; }

  IProperty<string> Name { get; }

  IProperty<bool> IsIdle { get; }

  IProperty<IUnitTestElementCriterion> Criterion { get; }

  IProperty<bool> ContinuousTestingIsOn { get; }

  /// <summary>
  /// Every test of the solution that the session's criterion picks.
  /// </summary>
  System.Collections.Generic.IReadOnlyList<IUnitTestElement> Elements { get; }

  void Activate();
}
