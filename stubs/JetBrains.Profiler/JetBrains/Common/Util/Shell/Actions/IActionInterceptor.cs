// Stands in for the profiler libraries' hook that runs before an action executes.
using System;

namespace JetBrains.Common.Util.Shell.Actions;

public interface IActionInterceptor
{
  int Priority { get; }
  void DoBeforeExecute(Type actionType);
}
