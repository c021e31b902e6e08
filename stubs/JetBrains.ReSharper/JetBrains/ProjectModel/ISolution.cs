// Stands in for the IDE's open solution.
using JetBrains.Application.Threading;

namespace JetBrains.ProjectModel;

public interface ISolution
{
  IShellLocks Locks { get; }
}
