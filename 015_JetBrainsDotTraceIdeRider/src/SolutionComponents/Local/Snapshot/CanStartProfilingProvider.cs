/*
 * Passes the frontend's DisableProfiling flag, inverted, to the facade, so profiling can start
 * only while that flag is false.
 */
using JetBrains.ProjectModel;
using JetBrains.DotTrace.Ide.Core.Common.Interfaces;
using JetBrains.Lifetimes; 

namespace JetBrains.DotTrace.Ide.Rider.SolutionComponents.Local.Snapshot
{

  [SolutionComponent]
  public class CanStartProfilingProvider 
  {
    public CanStartProfilingProvider(Lifetime lifetime,ICanStartProfilingFacade sessionLauncher, RiderDotTraceHost host)
    {
      host.RdHost.DisableProfiling.Advise(lifetime, t =>
      {
        sessionLauncher.SetCanStart(!t);
      });
    }
  }
}
