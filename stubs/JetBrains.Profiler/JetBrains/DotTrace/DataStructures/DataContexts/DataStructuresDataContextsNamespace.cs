// Stands in for the profiler libraries' data contexts namespace, which part 008 imports without taking a type from it.
namespace JetBrains.DotTrace.DataStructures.DataContexts
{
  public static class DataStructuresDataContextsNamespace
  {
  }
}
