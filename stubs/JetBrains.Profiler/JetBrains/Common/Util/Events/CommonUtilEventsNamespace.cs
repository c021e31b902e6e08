// Stands in for the profiler libraries' events namespace, which part 008 imports without taking a type from it.
namespace JetBrains.Common.Util.Events
{
  public static class CommonUtilEventsNamespace
  {
  }
}
