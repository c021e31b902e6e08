// Stands in for the profiler libraries' lifetime helpers namespace, which part 008 imports without taking a type from it.
namespace JetBrains.DotTrace.DataStructures.Lifetimes
{
  public static class DotTraceDataStructuresLifetimesNamespace
  {
  }
}
