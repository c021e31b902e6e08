// Stands in for the coverage engine's switch that holds continuous testing triggers back while suspended, counting nested suspensions.
using JetBrains.ProjectModel;

namespace JetBrains.dotCover.EntryPoints.Legacy.UnitTesting.Model.Interface.ContinuousTesting;

[SolutionComponent]
public class ContinuousTestingTriggerSuspender : IContinuousTestingTriggerSuspender
{
  private int mySuspensions;

  public bool IsSuspended() => mySuspensions > 0;

  public void Suspend() => mySuspensions++;

  public void Resume() => mySuspensions--;
}
