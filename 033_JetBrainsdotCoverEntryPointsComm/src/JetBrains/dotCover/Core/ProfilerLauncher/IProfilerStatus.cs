// The status of a running coverage profiler.
namespace JetBrains.dotCover.Core.ProfilerLauncher
{
  public interface IProfilerStatus
  {
  }
}
