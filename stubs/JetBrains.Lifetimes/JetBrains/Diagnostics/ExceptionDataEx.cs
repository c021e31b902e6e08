// Stands in for the diagnostics library's exception helpers: data attached to an exception for its report.
using System;

namespace JetBrains.Diagnostics
{
  public static class ExceptionDataEx
  {
    /// <summary>The exception, with the value under the key in its data.</summary>
    public static TException WithSensitiveData<TException>(this TException exception, string key, object value) where TException : Exception
    {
      exception.Data[key] = value;
      return exception;
    }
  }
}
