// Stands in for the diagnostics library's Assertion: checks that throw when a condition fails.
using System;

namespace JetBrains.Diagnostics
{
  public static class Assertion
  {
    public class AssertionException : Exception
    {
      public AssertionException(string message) : base(message)
      {
      }
    }

    public static void Fail(string message) => throw new AssertionException(message);

    public static void Fail(string format, params object[] args) => throw new AssertionException(string.Format(format, args));


    public static T NotNull<T>(this T? value, string message = null) where T : struct =>
      value ?? throw new AssertionException(message ?? $"{typeof(T).Name} is null");

    /// <summary>The value; throws with the message, else naming the expression that gave null.</summary>
    public static T NotNull<T>(this T value, string message = null, string expression = null) where T : class =>
      value ?? throw new AssertionException(message ?? $"{expression ?? typeof(T).Name} is null");

    public static T AssertNotNull<T>(this T value, string message = null) where T : class => NotNull(value, message);
  }
}
