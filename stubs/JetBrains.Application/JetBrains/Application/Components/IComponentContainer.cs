// Stands in for the host platform's component container as its components see it.
using System.Collections.Generic;

namespace JetBrains.Application.Components;

public interface IComponentContainer
{
  /// <summary>The component of type T, created on first request; throws when there is none.</summary>
  T GetComponent<T>() where T : class;

  /// <summary>The component of type T, or null when there is none.</summary>
  T? TryGetComponent<T>() where T : class;

  /// <summary>Every component of type T, in this container and its parents.</summary>
  IEnumerable<T> GetComponents<T>() where T : class;
}
