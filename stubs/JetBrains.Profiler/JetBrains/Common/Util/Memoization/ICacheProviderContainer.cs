// Stands in for the profiler libraries' holder of a value computed once and shared by a snapshot's components.
namespace JetBrains.Common.Util.Memoization;

public interface ICacheProviderContainer<out T>
{
  T Value { get; }
}
