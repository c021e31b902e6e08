using System.Collections.Generic;
using JetBrains.Rd.Impl;
using JetBrains.Rd.Reflection;

namespace JetBrains.Rider.Model.Loggers
{
  /// <summary>
  /// Between the IDE frontend and the backend: the trace categories the user turned on for the logs.
  /// </summary>
  [RdExt]
  public class LoggerModel : RdExtReflectionBindableBase
  {
    public RdProperty<List<string>> TraceCategories { get; }
  }
}
