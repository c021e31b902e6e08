// Stands in for the profiler libraries' reporter of failed profiling starts: keeps the reasons and logs them.
using System;
using System.Collections.Generic;
using JetBrains.Application;
using JetBrains.Diagnostics;
using JetBrains.Util.Logging;

namespace JetBrains.DotTrace.Sessions.ShellComponents;

[ShellComponent]
public class SessionErrorsLog : ISessionErrorsHandler
{
  public List<string> Reasons { get; } = new();

  public void FailedProfile(Exception exception)
  {
    Reasons.Add(exception.Message);
    Logger.GetLogger<SessionErrorsLog>().Warn(exception);
  }
}
