// Stands in for the profiler libraries' timeline data-access namespace, which parts 008 and 015 import without taking a type from it.
namespace JetBrains.DotTrace.DalInterface.Timeline
{
  public static class DotTraceDalInterfaceTimelineNamespace
  {
  }
}
