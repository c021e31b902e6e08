// Stands in for the profiler libraries' optional value.
namespace JetBrains.Common.Util
{
  public readonly struct Maybe<T>
  {
    public static readonly Maybe<T> Nothing = default;

    public Maybe(T value)
    {
      Value = value;
      HasValue = true;
    }

    public bool HasValue { get; }

    public T Value { get; }

    public static implicit operator Maybe<T>(T value) => new Maybe<T>(value);
  }
}
