// Stands in for the memory profiler's GUI library: the home view model of the profiler hosted in the IDE.
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Avalonia.Threading;
using JetBrains.Common.Util;
using JetBrains.Common.Util.DataPipes;
using JetBrains.Diagnostics;
using JetBrains.dotMemory.Presentation.Standalone.ProfilingSession.Workspace;
using JetBrains.Lifetimes;
using JetBrains.Util;
using JetBrains.Util.Logging;

namespace JetBrains.DotMemory.Rider.GUI.ViewModels
{
  /// <summary>
  /// The home of the memory profiler in the IDE: the processes of this machine that can be profiled, and the workspaces
  /// opened for the profile requests that come in.
  /// </summary>
  public class MainRiderViewModel
  {
    public MainRiderViewModel(Lifetime lifetime, IDataController<WithCatch<WorkspaceOrigin>> workspaceOrigins,
      CurrentDmInstanceOpenedWorkspaces openedWorkspaces)
    {
      Lifetime = lifetime;
      RefreshProcesses();
      workspaceOrigins.Subscribe(lifetime, origin =>
      {
        if (origin == null) return;
        var workspacePath = FileSystemPath.Parse(Path.Combine(Path.GetTempPath(), $"dotMemory_{System.Guid.NewGuid():N}.dmw"));
        openedWorkspaces.Open(workspacePath);
        Logger.GetLogger<MainRiderViewModel>().Info($"Workspace {workspacePath.FullPath} opened to profile with the configuration given");
        Dispatcher.UIThread.Post(() => RecentWorkspaces.Insert(0, workspacePath.FullPath));
      });
    }

    public Lifetime Lifetime { get; }

    public ObservableCollection<string> RunningProcesses { get; } = new();

    public ObservableCollection<string> RecentWorkspaces { get; } = new();

    public void RefreshProcesses()
    {
      RunningProcesses.Clear();
      foreach (var process in Process.GetProcesses().OrderBy(p => p.ProcessName))
        RunningProcesses.Add($"{process.ProcessName} ({process.Id})");
      Logger.GetLogger<MainRiderViewModel>().Info($"Running processes listed: {RunningProcesses.Count}");
    }
  }
}
