// Stands in for the memory profiler's GUI library: the home view model of the profiler hosted in the IDE.
using System.Collections.Generic;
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
using JetBrains.Rider.Model;
using JetBrains.Util;
using JetBrains.Util.Logging;

namespace JetBrains.DotMemory.Rider.GUI.ViewModels
{
  /// <summary>
  /// The home of the memory profiler in the IDE: the processes of this machine that can be profiled, and the workspaces
  /// opened for the profile requests that come in or chosen in the IDE's file dialog.
  /// </summary>
  public class MainRiderViewModel
  {
    private readonly CurrentDmInstanceOpenedWorkspaces myOpenedWorkspaces;
    private readonly DotMemoryBackendModel myBackendModel;

    public MainRiderViewModel(Lifetime lifetime, IDataController<WithCatch<WorkspaceOrigin>> workspaceOrigins,
      CurrentDmInstanceOpenedWorkspaces openedWorkspaces, DotMemoryBackendModel backendModel)
    {
      Lifetime = lifetime;
      myOpenedWorkspaces = openedWorkspaces;
      myBackendModel = backendModel;
      RefreshProcesses();
      workspaceOrigins.Subscribe(lifetime, origin =>
      {
        if (origin == null) return;
        Open(FileSystemPath.Parse(Path.Combine(Path.GetTempPath(), $"dotMemory_{System.Guid.NewGuid():N}.dmw")), "to profile with the configuration given");
      });
      // The IDE answers the open command's file dialog with the chosen path; a cancelled dialog opens nothing.
      backendModel.ReceiveSingleFilePath.Advise(lifetime, result =>
      {
        if (result.Path != null && result.FileType == FileType.Workspace) Open(FileSystemPath.Parse(result.Path), "as chosen in the IDE");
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

    /// <summary>The open command: asks the IDE for a workspace file through the UI process's protocol.</summary>
    public void OpenWorkspace() =>
      myBackendModel.OpenSingleFileDialog.Fire(new FileDialogOptions("Open Workspace", new List<string> { "dmw" }, FileType.Workspace));

    // The opened workspace becomes the process's selected one and heads the recent workspaces.
    private void Open(FileSystemPath workspacePath, string reason)
    {
      myOpenedWorkspaces.Open(workspacePath);
      myBackendModel.SelectedWorkspacePath.Value = workspacePath.FullPath;
      Logger.GetLogger<MainRiderViewModel>().Info($"Workspace {workspacePath.FullPath} opened {reason}");
      Dispatcher.UIThread.Post(() => RecentWorkspaces.Insert(0, workspacePath.FullPath));
    }
  }
}
