// Stands in for the profiler libraries' snapshot sources namespace, which part 015 imports without taking a type from it.
namespace JetBrains.DotTrace.DataStructures.Sources
{
  public static class DotTraceDataStructuresSourcesNamespace
  {
  }
}
