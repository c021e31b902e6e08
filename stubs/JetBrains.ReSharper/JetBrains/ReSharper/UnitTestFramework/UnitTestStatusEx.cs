// Stands in for the IDE's protocol form of a test status.
using JetBrains.Rider.Model;

namespace JetBrains.ReSharper.UnitTestFramework;

public static class UnitTestStatusEx
{
  public static RdUnitTestStatus ToRd(this UnitTestStatus status) => (RdUnitTestStatus) (int) status;
}
