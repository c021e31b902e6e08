// A plain stand-in for the memory profiler's opened workspace: its path and whether a profiling session runs in it; nothing of the workspace is read.
using JetBrains.Util;

namespace JetBrains.DotMemory.Rider.GUI
{
  /// <summary>An open workspace; it can't be closed while a profiling session runs in it.</summary>
  public class OpenedWorkspace(FileSystemPath path)
  {
    public FileSystemPath Path { get; } = path;

    public bool IsProfiling { get; set; }

    public bool CanSafelyCloseSingleTab() => !IsProfiling;
  }
}
