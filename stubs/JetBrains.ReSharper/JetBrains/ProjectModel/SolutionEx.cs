// Stands in for the IDE's access to an open solution's components.
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Application.Components;

namespace JetBrains.ProjectModel;

public static class SolutionEx
{
  public static T GetComponent<T>(this ISolution solution) where T : class => ((IComponentContainer)solution).GetComponent<T>();

  public static T? TryGetComponent<T>(this ISolution solution) where T : class => (solution as IComponentContainer)?.TryGetComponent<T>();

  /// <summary>
  /// Returns an already completed task, whereas the IDE may create the component asynchronously.
  /// </summary>
  public static System.Threading.Tasks.Task<T> GetComponentAsync<T>(this ISolution solution) where T : class =>
    System.Threading.Tasks.Task.FromResult(solution.GetComponent<T>());

  public static System.Threading.Tasks.Task<T?> TryGetComponentAsync<T>(this ISolution solution) where T : class =>
    System.Threading.Tasks.Task.FromResult(solution.TryGetComponent<T>());

  /// <summary>
  /// Projects here are the container's registered components, not found by walking the solution
  /// tree.
  /// </summary>
  public static ICollection<IProject> GetAllProjects(this ISolution solution) => ((ComponentContainer)solution).GetComponents<IProject>().ToList();

  public static SolutionLifetimes GetSolutionLifetimes(this ISolution solution) => new(((ComponentContainer)solution).Lifetime);

  public static bool IsValid(this ISolution solution) => ((ComponentContainer)solution).Lifetime.IsAlive;

  public static IEnumerable<ProjectTargetFramework> GetAllTargetFrameworks(this IProject project) => project.TargetFrameworkIds.Select(id => new ProjectTargetFramework(id));

  public static bool IsValidAndAlive(this ISolution solution) => ((ComponentContainer)solution).Lifetime.IsAlive;

  public static IProject? GetProjectByGuid(this ISolution solution, Guid guid) =>
    ((ComponentContainer)solution).GetComponents<IProject>().FirstOrDefault(project => project.Guid == guid);
}
