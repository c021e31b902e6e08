// Stands in for the coverage engine's coverage of a statement by tests.
using System.Collections.Generic;
using JetBrains.ReSharper.UnitTestFramework.Elements;
using JetBrains.ReSharper.UnitTestFramework.Session;
using JetBrains.Util;

namespace JetBrains.dotCover.EntryPoints.Legacy.DocumentsMarkup.Model.Interface.UnitTesting;

public interface IUnitTestsCoverageDetails : ICoverageDetails
{
  int TotalTestsCount { get; }

  int FailedTestsCount { get; }

  /// <summary>The code changed since the covering tests ran.</summary>
  bool IsOutdated();

  IEnumerable<Pair<IUnitTestElement, IUnitTestSession>> GetCoveringTests();
}
