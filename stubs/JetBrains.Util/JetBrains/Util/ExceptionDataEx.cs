// Stands in for the platform's exception data helper: attaches a named value to an exception and hands it back.
using System;

namespace JetBrains.Util
{
  public static class ExceptionDataEx
  {
    public static T AddDataUnsafe<T>(this T exception, string key, object value) where T : Exception
    {
      exception.Data[key] = value;
      return exception;
    }
  }
}
