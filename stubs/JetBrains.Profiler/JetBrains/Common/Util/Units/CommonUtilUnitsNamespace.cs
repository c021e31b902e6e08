// Stands in for the profiler libraries' size units namespace, which part 008 imports without taking a type from it.
namespace JetBrains.Common.Util.Units
{
  public static class CommonUtilUnitsNamespace
  {
  }
}
