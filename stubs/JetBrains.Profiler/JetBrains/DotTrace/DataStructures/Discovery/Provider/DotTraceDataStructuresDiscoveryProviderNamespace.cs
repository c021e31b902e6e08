// Stands in for the profiler libraries' namespace JetBrains.DotTrace.DataStructures.Discovery.Provider, which part 015 imports without taking a type from it.
namespace JetBrains.DotTrace.DataStructures.Discovery.Provider
{
  public static class DotTraceDataStructuresDiscoveryProviderNamespace
  {
  }
}
