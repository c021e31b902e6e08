// Shows the controller of a running coverage profiler.
using JetBrains.dotCover.Core.ProfilerLauncher;

namespace JetBrains.dotCover.ViewModels.Interface
{
  public interface IProfilerControllerPresentation
  {
    void ShowController(IProfilerController profilerController, IProfilerStatus profilerStatus);
  }
}
