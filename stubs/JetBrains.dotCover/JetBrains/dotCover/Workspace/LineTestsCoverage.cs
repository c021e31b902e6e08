// Stands in for the coverage engine's coverage of one statement by the tests that ran it, matched to the IDE's tests by name.
using System.Collections.Generic;
using System.Linq;
using JetBrains.dotCover.EntryPoints.Legacy.DocumentsMarkup.Model.Interface.UnitTesting;
using JetBrains.ReSharper.UnitTestFramework.Criteria;
using JetBrains.ReSharper.UnitTestFramework.Elements;
using JetBrains.ReSharper.UnitTestFramework.Execution.Launch;
using JetBrains.ReSharper.UnitTestFramework.Session;
using JetBrains.Util;

namespace JetBrains.dotCover.Workspace;

public sealed class LineTestsCoverage : IUnitTestsCoverageDetails
{
  private static readonly System.Runtime.CompilerServices.ConditionalWeakTable<IReadOnlyList<IUnitTestElement>, IUnitTestSession> ourSessions = new();

  private readonly LineHits myLine;

  public LineTestsCoverage(LineHits line) => myLine = line;

  public LineHits Line => myLine;

  public int TotalTestsCount => myLine.TestHits.Count;

  public int FailedTestsCount => 0;

  public bool IsCovered => myLine.IsCovered;

  /// <summary>The hits come from the last run: never outdated.</summary>
  public bool IsOutdated() => false;

  /// <summary>The statements of a method taken together: a test covers them when it ran any of them.</summary>
  public static LineTestsCoverage Aggregate(IEnumerable<LineHits> lines)
  {
    var all = lines.ToList();
    var hits = all.SelectMany(l => l.TestHits).GroupBy(h => h.Key).ToDictionary(g => g.Key, g => g.Sum(h => h.Value));
    return new LineTestsCoverage(all[0] with { TestHits = hits });
  }

  public IEnumerable<Pair<IUnitTestElement, IUnitTestSession>> GetCoveringTests()
  {
    var session = Session();
    return session.Elements.Where(e => myLine.TestHits.ContainsKey(e.ShortName)).Select(t => Pair.Of(t, session)).ToList();
  }

  /// <summary>One session holds the covering tests of all statements: the solution's tests.</summary>
  public static IUnitTestSession Session() =>
    ourSessions.GetValue(UnitTestLauncher.Instance.SolutionElements, all => new UnitTestSession("Covering tests", new ElementsCriterion(all), all));
}
