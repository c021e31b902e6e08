// Stands in for the IDE's open solution.
using JetBrains.Application.Threading;

namespace JetBrains.ProjectModel;

public interface ISolution
{
  IShellLocks Locks { get; }

  /// <summary>The folder of the solution's files.</summary>
  JetBrains.Util.VirtualFileSystemPath SolutionDirectory { get; }
}
