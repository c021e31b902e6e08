// Stand-in for the profiler's time range of a snapshot.
namespace JetBrains.Common.Util.Transforms
{
  public readonly struct ModelRange
  {
  }
}
