// Stands in for the profiler libraries' timer helper: runs an action at an interval while a lifetime lives.
using System;
using System.Threading;
using JetBrains.Lifetimes;

namespace JetBrains.Common.Util;

public static class TimerUtil
{
  public static void CreateTimer(Lifetime lifetime, TimeSpan interval, Action action)
  {
    var timer = new Timer(_ => action(), null, interval, interval);
    lifetime.OnTermination(() => timer.Dispose());
  }
}
