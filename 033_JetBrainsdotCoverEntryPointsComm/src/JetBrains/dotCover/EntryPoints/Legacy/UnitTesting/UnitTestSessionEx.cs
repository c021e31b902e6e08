// The unit test session of a user action's context, and whether a session is the continuous testing one.
using JetBrains.Application.DataContext;
using JetBrains.ReSharper.UnitTestFramework.Execution.Launch;
using JetBrains.ReSharper.UnitTestFramework.Session;

namespace JetBrains.dotCover.EntryPoints.Legacy.UnitTesting
{
  public static class UnitTestSessionEx
  {
    public static bool IsContinuousTestingSession(this IUnitTestSession session) => session.ContinuousTestingIsOn.Value;

    public static IUnitTestSession TryGetSessionFromContextSession(this IDataContext context) =>
      context.GetData(UnitTestDataConstants.Session.CURRENT);

    /// <summary>
    /// Null when the context has no session or nothing is selected in it.
    /// </summary>
    public static UnitTestElements TryGetSelectedUnitTestElementsFromContextSession(this IDataContext context) =>
      context.TryGetSessionFromContextSession() == null ? null : context.GetData(UnitTestDataConstants.Elements.SELECTED);
  }
}
