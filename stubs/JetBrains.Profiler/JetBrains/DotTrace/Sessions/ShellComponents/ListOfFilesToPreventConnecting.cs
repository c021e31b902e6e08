// Stands in for the profiler libraries' list of programs the profiler must not connect to.
using JetBrains.Application;

namespace JetBrains.DotTrace.Sessions.ShellComponents;

[ShellComponent]
public class ListOfFilesToPreventConnecting
{
}
