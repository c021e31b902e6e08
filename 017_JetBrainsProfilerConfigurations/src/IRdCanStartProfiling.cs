using JetBrains.Collections.Viewable;

namespace JetBrains.Profiler.Configurations
{
  /// <summary>
  /// The IDE's switch that says whether a new profiling session may start; a profiler plug-in turns it off while its
  /// session runs and back on when it ends.
  /// </summary>
  public interface IRdCanStartProfiling
  {
    IViewableProperty<bool> CanStartProfiling { get; }
  }
}
