// Stands in for the memory profiler's GUI library: the workspaces this UI process has open, by path.
using System.Collections.Generic;
using JetBrains.Util;

namespace JetBrains.DotMemory.Rider.GUI
{
  /// <summary>The workspaces this UI process has open, by path.</summary>
  public class CurrentDmInstanceOpenedWorkspaces
  {
    private readonly Dictionary<string, OpenedWorkspace> myWorkspaces = new();

    public OpenedWorkspace Open(FileSystemPath path)
    {
      lock (myWorkspaces)
      {
        if (!myWorkspaces.TryGetValue(path.FullPath, out var workspace)) myWorkspaces[path.FullPath] = workspace = new OpenedWorkspace(path);
        return workspace;
      }
    }

    public bool TryGetWorkspace(FileSystemPath path, out OpenedWorkspace workspace)
    {
      lock (myWorkspaces) return myWorkspaces.TryGetValue(path.FullPath, out workspace);
    }
  }
}
