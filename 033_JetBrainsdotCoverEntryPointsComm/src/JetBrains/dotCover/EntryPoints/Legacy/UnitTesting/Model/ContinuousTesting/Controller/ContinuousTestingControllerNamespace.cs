// Holds the namespace JetBrains.dotCover.EntryPoints.Legacy.UnitTesting.Model.ContinuousTesting.Controller, which the entry points import without taking a type from it.
namespace JetBrains.dotCover.EntryPoints.Legacy.UnitTesting.Model.ContinuousTesting.Controller
{
  public static class ContinuousTestingControllerNamespace
  {
  }
}
