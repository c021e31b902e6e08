// Stands in for the profiler libraries' access to the data components of a snapshot's container.
using JetBrains.Application.Components;

namespace JetBrains.DotTrace.DataStructures;

public static class ComponentContainerDataEx
{
  public static T TryGetData<T>(this IComponentContainer container) where T : class => container.TryGetComponent<T>();
}
