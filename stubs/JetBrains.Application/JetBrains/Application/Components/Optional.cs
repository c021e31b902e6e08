// Stands in for the host platform's optional component: handed in empty when the container has none.

namespace JetBrains.Application.Components;

public readonly struct Optional<T> where T : class
{
  public Optional(T? value) => CanBeNull = value;

  public T? CanBeNull { get; }

  public bool IsNull => CanBeNull == null;

  public bool IsNotNull => CanBeNull != null;

  public static Optional<T> Null => default;

  public T NotNull => CanBeNull ?? throw new System.InvalidOperationException($"No component of type {typeof(T)}");
}
