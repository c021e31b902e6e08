/*
 * A solution component whose constructor passes the solution lifetime, the dotTrace rd host and
 * the profiling-start check to RiderSessionLauncher.RegisterSolutionDependencies. It does nothing
 * else.
 */
#nullable enable
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.DotTrace.Ide.Rider.SolutionComponents.Local.Launcher;
using JetBrains.DotTrace.Ide.Rider.Startup;
using JetBrains.Profiler.Configurations;

namespace JetBrains.DotTrace.Ide.Rider.SolutionComponents.Local.Snapshot
{
  [SolutionComponent]
  public class SessionLauncherSolutionDependenciesProvider
  {
    public SessionLauncherSolutionDependenciesProvider(Lifetime lifetime, 
      RiderSessionLauncher sessionLauncher,
      RiderDotTraceHost dotTraceHost,
      IRdCanStartProfiling canStartProfiling)
    {
      sessionLauncher.RegisterSolutionDependencies(lifetime, dotTraceHost, canStartProfiling);
    }
  }
}
