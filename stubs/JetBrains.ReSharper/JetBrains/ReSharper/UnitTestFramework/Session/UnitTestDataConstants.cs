// Stands in for the IDE's keys of unit testing data in a user action's context.
using JetBrains.Application.DataContext;
using JetBrains.ReSharper.UnitTestFramework.Execution.Launch;

namespace JetBrains.ReSharper.UnitTestFramework.Session;

public static class UnitTestDataConstants
{
  public static class Session
  {
    public static readonly DataConstant<IUnitTestSession> CURRENT = new("UnitTestSession.CURRENT");
  }

  public static class Elements
  {
    public static readonly DataConstant<UnitTestElements> SELECTED = new("UnitTestElements.SELECTED");
  }
}
