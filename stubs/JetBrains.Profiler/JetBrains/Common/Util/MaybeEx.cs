// Stands in for the profiler libraries' conversions of an optional value.
namespace JetBrains.Common.Util
{
  public static class MaybeEx
  {
    public static T? ToNullable<T>(this Maybe<T> maybe) where T : struct => maybe.HasValue ? maybe.Value : null;
  }
}
