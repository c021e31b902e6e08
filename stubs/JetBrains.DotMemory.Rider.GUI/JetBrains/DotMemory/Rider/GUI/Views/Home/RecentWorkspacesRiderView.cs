// Stands in for the memory profiler's GUI library: the home's recent workspaces tool window in the IDE.
using JetBrains.DotMemory.Rider.GUI.ViewModels;

namespace JetBrains.DotMemory.Rider.GUI.Views.Home
{
  /// <summary>The IDE tool window that lists the workspaces opened in this process, newest first, with the command that opens one.</summary>
  public class RecentWorkspacesRiderView(MainRiderViewModel viewModel)
    : ButtonOverListRiderView("Recent Workspaces", viewModel.Lifetime, "Open Workspace...", viewModel.OpenWorkspace, viewModel.RecentWorkspaces);
}
