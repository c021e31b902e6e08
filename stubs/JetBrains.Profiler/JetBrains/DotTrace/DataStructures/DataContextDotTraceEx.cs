// Stands in for the profiler libraries' lookup of a component from a user action's context: the solution's, else the active snapshot's.
using JetBrains.Application.DataContext;
using JetBrains.DotTrace.DataStructures.ViewModelSharedInterfaces;

namespace JetBrains.DotTrace.DataStructures;

public static class DataContextDotTraceEx
{
  public static T? TryGetDotTraceComponent<T>(this IDataContext context) where T : class =>
    context.TryGetComponent<T>() ?? context.TryGetComponent<IActiveSnapshotComponentTracker>()?.Value?.TryGetComponent<T>();

  public static T GetDotTraceComponent<T>(this IDataContext context) where T : class =>
    context.TryGetDotTraceComponent<T>() ?? throw new System.InvalidOperationException($"No component of type {typeof(T)} in the action's context");
}
