// Stands in for the profiler libraries' namespace JetBrains.DotTrace.Features.View.TopMethods.Actions, which part 015 imports without taking a type from it.
namespace JetBrains.DotTrace.Features.View.TopMethods.Actions
{
  public static class DotTraceFeaturesViewTopMethodsActionsNamespace
  {
  }
}
