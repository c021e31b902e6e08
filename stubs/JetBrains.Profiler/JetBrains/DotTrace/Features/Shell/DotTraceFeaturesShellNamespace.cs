// Stands in for the profiler libraries' shell namespace, which part 015 imports without taking a type from it.
namespace JetBrains.DotTrace.Features.Shell
{
  public static class DotTraceFeaturesShellNamespace
  {
  }
}
