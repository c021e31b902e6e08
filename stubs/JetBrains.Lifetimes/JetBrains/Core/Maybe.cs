// Stands in for the core library's Maybe: a value that may be absent.
using System;

namespace JetBrains.Core
{
  public readonly struct Maybe<T>
  {
    public static readonly Maybe<T> None = default;

    private readonly T myValue;

    public Maybe(T value)
    {
      myValue = value;
      HasValue = true;
    }

    public bool HasValue { get; }

    public T Value => HasValue ? myValue : throw new InvalidOperationException("Maybe has no value");

    public T ValueOrDefault => myValue;

    /// <summary>Runs the action on the value when there is one.</summary>
    public void WhenHasValueThen(Action<T> action)
    {
      if (HasValue) action(myValue);
    }

    public override string ToString() => HasValue ? $"Some({myValue})" : "None";
  }
}
