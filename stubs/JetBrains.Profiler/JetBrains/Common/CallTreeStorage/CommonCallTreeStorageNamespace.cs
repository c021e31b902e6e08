// Stands in for the profiler libraries' call-tree storage namespace, which part 015 imports without taking a type from it.
namespace JetBrains.Common.CallTreeStorage
{
  public static class CommonCallTreeStorageNamespace
  {
  }
}
