// Stands in for the IDE's open solution: the container of its solution components, below the shell's.
using JetBrains.Application.Components;
using JetBrains.Lifetimes;

namespace JetBrains.ProjectModel;

public class HostSolution : ComponentContainer, ISolution
{
  public HostSolution(Lifetime lifetime, ComponentContainer shell) : base(lifetime, shell)
  {
  }
}
