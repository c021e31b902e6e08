// Stands in for the memory profiler's GUI library: the home's running processes tool window in the IDE.
using Avalonia.Controls;
using JetBrains.AvaloniaExternal.Host.BaseControls;
using JetBrains.DotMemory.Rider.GUI.ViewModels;

namespace JetBrains.DotMemory.Rider.GUI.Views.Home
{
  /// <summary>The IDE tool window that lists the processes of this machine, with a button that lists them anew.</summary>
  public class RunningProcessesRiderView : MainToolWindowControl
  {
    public RunningProcessesRiderView(MainRiderViewModel viewModel) : base("Running Processes", null, viewModel.Lifetime)
    {
      var refresh = new Button { Content = "Refresh", Command = new ActionCommand(viewModel.RefreshProcesses) };
      DockPanel.SetDock(refresh, Dock.Top);
      Content = new DockPanel { Children = { refresh, new ListBox { ItemsSource = viewModel.RunningProcesses } } };
    }
  }
}
