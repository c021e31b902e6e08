// Stands in for the IDE's unit test session over the solution's tests.
using System.Collections.Generic;
using System.Linq;
using JetBrains.DataFlow;
using JetBrains.ReSharper.UnitTestFramework.Criteria;
using JetBrains.ReSharper.UnitTestFramework.Elements;

namespace JetBrains.ReSharper.UnitTestFramework.Session;

public class UnitTestSession : IUnitTestSession
{
  private readonly IReadOnlyList<IUnitTestElement> mySolutionElements;

  public UnitTestSession(string title, IUnitTestElementCriterion criterion, IReadOnlyList<IUnitTestElement> solutionElements)
  {
    Title = title;
    mySolutionElements = solutionElements;
    Criterion.Value = criterion;
    ContinuousTestingIsOn.Value = false;
  }

  public System.Guid Id { get; } = System.Guid.NewGuid();

  public string Title { get; }

  /// <summary>
  /// Each read gives a new property, so a name set on it is lost, unlike the IDE's session, which
  /// keeps its name.
  /// </summary>
  public IProperty<string> Name => new Property<string>("Name", Title);

  public IProperty<bool> IsIdle { get; } = new Property<bool>("IsIdle", true);

  public IProperty<IUnitTestElementCriterion> Criterion { get; } = new Property<IUnitTestElementCriterion>();

  public IProperty<bool> ContinuousTestingIsOn { get; } = new Property<bool>();

  public IReadOnlyList<IUnitTestElement> Elements => mySolutionElements.Where(Criterion.Value.Matches).ToList();

  public int ActivationCount { get; private set; }

  public void Activate() => ActivationCount++;
}
