// Stands in for the IDE's access to an open solution's components.
using JetBrains.Application.Components;

namespace JetBrains.ProjectModel;

public static class SolutionEx
{
  public static T GetComponent<T>(this ISolution solution) where T : class => ((IComponentContainer)solution).GetComponent<T>();

  public static T? TryGetComponent<T>(this ISolution solution) where T : class => (solution as IComponentContainer)?.TryGetComponent<T>();
}
