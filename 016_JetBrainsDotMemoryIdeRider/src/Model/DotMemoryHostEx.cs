namespace JetBrains.Rider.Model
{
  /// <summary>The memory profiler's model of a solution, made on first use.</summary>
  public static class DotMemoryHostEx
  {
    public static DotMemoryHost GetDotMemoryHost(this Solution solution) =>
      solution.GetOrCreateExtension("dotMemoryHost", () => new DotMemoryHost());
  }
}
