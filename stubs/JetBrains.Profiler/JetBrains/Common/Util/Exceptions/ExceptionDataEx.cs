// Stands in for the profiler's common library's helper that attaches named text to an exception for reports.
using System;

namespace JetBrains.Common.Util.Exceptions
{
  public static class ExceptionDataEx
  {
    public static void AddSimpleData(this Exception exception, string key, string value) => exception.Data[key] = value;
  }
}
