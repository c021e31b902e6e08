// Stands in for the IDE's results of tests in sessions, as the test runs reported them.
using System.Collections.Generic;
using JetBrains.ProjectModel;
using JetBrains.ReSharper.UnitTestFramework.Elements;
using JetBrains.ReSharper.UnitTestFramework.Session;

namespace JetBrains.ReSharper.UnitTestFramework.Execution;

[SolutionComponent]
public class UnitTestResultManager : IUnitTestResultManager
{
  private readonly Dictionary<(IUnitTestSession, IUnitTestElement), UnitTestResult> myResults = new();

  public void SetResult(IUnitTestElement element, IUnitTestSession session, UnitTestResult result)
  {
    myResults[(session, element)] = result;
    UT.Events.Result.Updated.Fire(new UnitTestResultEventArgs(session, element, result));
  }

  public UnitTestResult GetResult(IUnitTestElement element, IUnitTestSession session) =>
    myResults.TryGetValue((session, element), out var result) ? result : new UnitTestResult(UnitTestStatus.Unknown, false, "");
}
