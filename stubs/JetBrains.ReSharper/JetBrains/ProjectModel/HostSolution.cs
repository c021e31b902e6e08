// Stands in for the IDE's open solution: the container of its solution components, below the shell's.
using JetBrains.Application.Components;
using JetBrains.Application.Threading;
using JetBrains.Lifetimes;

namespace JetBrains.ProjectModel;

public class HostSolution : ComponentContainer, ISolution
{
  public HostSolution(Lifetime lifetime, ComponentContainer shell) : base(lifetime, shell)
  {
  }

  /// <summary>The shell's locks when a component provides them, else the plain ones.</summary>
  public IShellLocks Locks => TryGetComponent<IShellLocks>() ?? (myLocks ??= new JetBrains.Application.Threading.Threading());

  private IShellLocks? myLocks;

  /// <summary>The folder the solution was opened from; the current one unless the host says.</summary>
  public JetBrains.Util.VirtualFileSystemPath SolutionDirectory { get; set; } = JetBrains.Util.VirtualFileSystemPath.Parse(System.Environment.CurrentDirectory, JetBrains.Util.InteractionContext.Local);
}
