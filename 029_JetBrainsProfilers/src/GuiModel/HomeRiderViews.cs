using System;
using System.Windows.Input;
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

  /// <summary>The IDE tool window that lists the workspaces opened in this process, newest first.</summary>
  public class RecentWorkspacesRiderView : MainToolWindowControl
  {
    public RecentWorkspacesRiderView(MainRiderViewModel viewModel) : base("Recent Workspaces", null, viewModel.Lifetime) =>
      Content = new ListBox { ItemsSource = viewModel.RecentWorkspaces };
  }

  internal sealed class ActionCommand(Action action) : ICommand
  {
    public bool CanExecute(object parameter) => true;

    public void Execute(object parameter) => action();

    public event EventHandler CanExecuteChanged { add { } remove { } }
  }
}
