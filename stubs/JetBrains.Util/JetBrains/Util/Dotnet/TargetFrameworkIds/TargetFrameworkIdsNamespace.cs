// Stands in for the platform's target-framework ids namespace, which part 008 imports without taking a type from it.
namespace JetBrains.Util.Dotnet.TargetFrameworkIds
{
  public static class TargetFrameworkIdsNamespace
  {
  }
}
