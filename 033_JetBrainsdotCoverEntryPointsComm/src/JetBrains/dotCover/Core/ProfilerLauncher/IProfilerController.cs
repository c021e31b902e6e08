// Controls a running coverage profiler.
namespace JetBrains.dotCover.Core.ProfilerLauncher
{
  public interface IProfilerController
  {
  }
}
