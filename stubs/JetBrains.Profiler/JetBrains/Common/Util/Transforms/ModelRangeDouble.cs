// Stand-in for the profiler's time range of a snapshot, in fractional units for viewports.
namespace JetBrains.Common.Util.Transforms
{
  public readonly struct ModelRangeDouble
  {
  }
}
