// Stands in for the coverage engine's keys of the covering tests popup's tests in a user action's context: each session with its tests.
using System.Collections.Generic;
using JetBrains.Application.DataContext;
using JetBrains.ReSharper.UnitTestFramework.Execution.Launch;
using JetBrains.ReSharper.UnitTestFramework.Session;
using JetBrains.Util;

namespace JetBrains.dotCover.EntryPoints.Legacy.UnitTesting.Actions.CoveringTestsPopup;

public static class CoveringTestsPopupDataConstants
{
  public static readonly DataConstant<IReadOnlyList<Pair<IUnitTestSession, UnitTestElements>>> All_TESTS = new("CoveringTestsPopup.AllTests");

  public static readonly DataConstant<IReadOnlyList<Pair<IUnitTestSession, UnitTestElements>>> SELECTED_TESTS = new("CoveringTestsPopup.SelectedTests");
}
