// Stand-in for the profiler's conversions of time ranges.
namespace JetBrains.Common.Util.Transforms
{
  public static class ModelRangeEx
  {
    public static ModelRangeDouble CastToModelDouble(this ModelRange range) => new();
  }
}
