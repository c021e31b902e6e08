// Stands in for the profiler libraries' builder of a profiling session's user-interface services, which each host provides.
namespace JetBrains.DotTrace.Sessions.ShellComponents;

public abstract class UIComponentsBuilderBase
{
  public abstract UIComponents Build();
}
