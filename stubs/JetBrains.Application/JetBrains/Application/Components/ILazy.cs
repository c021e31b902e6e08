// Stands in for the host platform's deferred component: the container creates it when Value is first read.

namespace JetBrains.Application.Components;

public interface ILazy<out T>
{
  T Value { get; }

  /// <summary>The value, created on the caller's thread if it isn't yet.</summary>
  T GetValueSync() => Value;
}
