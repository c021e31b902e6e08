// The window controlling a running coverage profiler.
using JetBrains.dotCover.ViewModels.Interface.Dialogs;

namespace JetBrains.dotCover.ViewModels.Interface.ProfilerController
{
  public interface IProfilerControllerDialogViewModel : IDialogViewModel
  {
  }
}
