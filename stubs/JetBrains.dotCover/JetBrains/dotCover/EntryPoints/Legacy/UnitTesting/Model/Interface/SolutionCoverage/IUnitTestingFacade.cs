// Stands in for the coverage engine's access to the IDE's unit testing.
using System.Collections.Generic;
using JetBrains.ReSharper.UnitTestFramework.Elements;
using JetBrains.ReSharper.UnitTestFramework.Execution.Launch;
using JetBrains.ReSharper.UnitTestFramework.Session;

namespace JetBrains.dotCover.EntryPoints.Legacy.UnitTesting.Model.Interface.SolutionCoverage;

public interface IUnitTestingFacade
{
  /// <summary>
  /// Runs the tests of the session under coverage.
  /// </summary>
  UnitTestLaunch RunCovered(IUnitTestSession session, IReadOnlyList<IUnitTestElement> tests);
}
