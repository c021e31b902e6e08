// Stands in for the profiler libraries' reporter of a profiling run that failed to start.
using System;

namespace JetBrains.DotTrace.Sessions.ShellComponents;

public interface ISessionErrorsHandler
{
  void FailedProfile(Exception exception);
}
