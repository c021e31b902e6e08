// Stands in for the profiler libraries' remoting namespace, which part 008 imports without taking a type from it.
namespace JetBrains.DotTrace.Features.Remoting
{
  public static class DotTraceFeaturesRemotingNamespace
  {
  }
}
