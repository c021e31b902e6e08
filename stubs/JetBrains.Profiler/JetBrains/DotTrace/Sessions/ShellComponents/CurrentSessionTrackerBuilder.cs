// Stands in for the profiler libraries' factory of session trackers.
using JetBrains.Application;
using JetBrains.Util;

namespace JetBrains.DotTrace.Sessions.ShellComponents;

[ShellComponent]
public class CurrentSessionTrackerBuilder
{
  public CurrentSessionTracker Build(FileSystemPath sessionFolder) => new(sessionFolder);
}
