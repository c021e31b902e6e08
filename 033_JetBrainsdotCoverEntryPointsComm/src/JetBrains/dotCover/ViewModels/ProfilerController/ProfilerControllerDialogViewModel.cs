// The window controlling a running coverage profiler: the controller and its status.
using JetBrains.dotCover.Core.ProfilerLauncher;
using JetBrains.dotCover.ViewModels.Interface.ProfilerController;

namespace JetBrains.dotCover.ViewModels.ProfilerController
{
  public class ProfilerControllerDialogViewModel : IProfilerControllerDialogViewModel
  {
    public ProfilerControllerDialogViewModel(IProfilerController controller, IProfilerStatus status)
    {
      Controller = controller;
      Status = status;
    }

    public IProfilerController Controller { get; }

    public IProfilerStatus Status { get; }
  }
}
