// Stands in for the profiler libraries' time units of a measured value.
namespace JetBrains.Common.Util.Units
{
  public enum TimeUnits
  {
    Millisecond,
    Second,
    Minute,
    Hour
  }
}
