// Continuous testing of a solution: on or off, and the tests it runs.
using JetBrains.ReSharper.UnitTestFramework.Execution.Launch;
using JetBrains.ReSharper.UnitTestFramework.Session;

namespace JetBrains.dotCover.EntryPoints.Legacy.UnitTesting.Model.Interface.ContinuousTesting
{
  public interface IContinuousTestingController
  {
    bool ContinuousTestingEnabled();

    void ToggleContinuousTesting();

    /// <summary>
    /// Replaces the continuous testing tests with these.
    /// </summary>
    void SetTests(IUnitTestSession session, UnitTestElements tests, bool appendToCurrentRun);

    /// <summary>
    /// Adds these to the continuous testing tests.
    /// </summary>
    void AppendTests(IUnitTestSession session, UnitTestElements tests, bool appendToCurrentRun);
  }
}
