// Stands in for the IDE's icons of test results.
using JetBrains.UI.Icons;

namespace JetBrains.ReSharper.UnitTestFramework.UI;

public static class UnitTestIconManager
{
  public static IconId GetStateImage(UnitTestResultStatus status, bool outdated) => new(status + (outdated ? ".Outdated" : ""));
}
