// Stands in for the profiler libraries' box that lets a value type travel where a class is required.
namespace JetBrains.Common.Util
{
  public sealed class StructWrapper<T> where T : struct
  {
    public StructWrapper(T value) => Value = value;

    public T Value { get; }

    public static implicit operator StructWrapper<T>(T value) => new StructWrapper<T>(value);
  }
}
