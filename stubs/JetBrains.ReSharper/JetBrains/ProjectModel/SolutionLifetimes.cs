// Stands in for the IDE's lifetimes of an open solution's stages.
using JetBrains.Lifetimes;

namespace JetBrains.ProjectModel;

public sealed class SolutionLifetimes
{
  public SolutionLifetimes(Lifetime untilSolutionCloseLifetime) => UntilSolutionCloseLifetime = untilSolutionCloseLifetime;

  public Lifetime UntilSolutionCloseLifetime { get; }
}
