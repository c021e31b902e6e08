// Stands in for the memory profiler's GUI library: the home's recent workspaces tool window in the IDE.
using Avalonia.Controls;
using JetBrains.AvaloniaExternal.Host.BaseControls;
using JetBrains.DotMemory.Rider.GUI.ViewModels;

namespace JetBrains.DotMemory.Rider.GUI.Views.Home
{
  /// <summary>The IDE tool window that lists the workspaces opened in this process, newest first.</summary>
  public class RecentWorkspacesRiderView : MainToolWindowControl
  {
    public RecentWorkspacesRiderView(MainRiderViewModel viewModel) : base("Recent Workspaces", null, viewModel.Lifetime) =>
      Content = new ListBox { ItemsSource = viewModel.RecentWorkspaces };
  }
}
