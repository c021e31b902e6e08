// Stands in for the profiler libraries' keeper of the profiler's messages about profiled processes.
using System;

namespace JetBrains.DotTrace.Sessions;

public class LogKeeper
{
  public event Action<LogMessageInfo> MessageAdded;

  public void Add(LogMessageInfo info) => MessageAdded?.Invoke(info);
}
