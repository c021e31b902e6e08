// Stands in for the profiler libraries' namespace JetBrains.DotTrace.Features.Controls.CallTree.Actions, which part 015 imports without taking a type from it.
namespace JetBrains.DotTrace.Features.Controls.CallTree.Actions
{
  public static class DotTraceFeaturesControlsCallTreeActionsNamespace
  {
  }
}
