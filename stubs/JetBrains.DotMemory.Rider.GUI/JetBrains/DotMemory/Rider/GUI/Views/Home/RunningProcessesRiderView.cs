// Stands in for the memory profiler's GUI library: the home's running processes tool window in the IDE.
using JetBrains.DotMemory.Rider.GUI.ViewModels;

namespace JetBrains.DotMemory.Rider.GUI.Views.Home
{
  /// <summary>The IDE tool window that lists the processes of this machine, with a button that lists them anew.</summary>
  public class RunningProcessesRiderView(MainRiderViewModel viewModel)
    : ButtonOverListRiderView("Running Processes", viewModel.Lifetime, "Refresh", viewModel.RefreshProcesses, viewModel.RunningProcesses);
}
