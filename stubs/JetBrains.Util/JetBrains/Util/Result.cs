// Stands in for the utility library's result of an operation that can fail: a value or an error message.
using System;

namespace JetBrains.Util
{
  public readonly struct Result<T>
  {
    private readonly T myValue;

    public Result(T value)
    {
      myValue = value;
      Error = null;
    }

    private Result(string error)
    {
      myValue = default;
      Error = error;
    }

    public string Error { get; }

    public static Result<T> Fail(string error) => new(error);

    /// <summary>The value; a failed result throws with its message.</summary>
    public T Unwrap() => Error == null ? myValue : throw new InvalidOperationException(Error);
  }
}
