// Stand-in for the platform's result type: either a value or the reason there is none.
using System;

namespace JetBrains.Util
{
  public readonly struct OneOf<TValue, TFailure>
  {
    private readonly TValue myValue;
    private readonly TFailure myFailure;

    private OneOf(bool isSuccess, TValue value, TFailure failure)
    {
      IsSuccess = isSuccess;
      myValue = value;
      myFailure = failure;
    }

    public bool IsSuccess { get; }

    public TValue GetValue() => IsSuccess ? myValue : throw new InvalidOperationException($"No value: {myFailure}");

    public TFailure GetFailure() => !IsSuccess ? myFailure : throw new InvalidOperationException("The result is a value");

    public static OneOf<TValue, TFailure> Success(TValue value) => new OneOf<TValue, TFailure>(true, value, default);

    public static implicit operator OneOf<TValue, TFailure>(TValue value) => new OneOf<TValue, TFailure>(true, value, default);

    public static implicit operator OneOf<TValue, TFailure>(TFailure failure) => new OneOf<TValue, TFailure>(false, default, failure);

    public override string ToString() => IsSuccess ? $"{myValue}" : $"failure: {myFailure}";
  }
}
